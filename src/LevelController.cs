/// <summary>
/// Base of the level controllers that LevelBehaviour.AddController puts on its own object. The dot
/// runs from _currentPoint to _nextPoint; _nextTappablePoint is the next point a tap aims at, past
/// any skip points. After the last point the end point closes the shape.
/// </summary>
public abstract class LevelController : ViewBehaviour
{
    protected LevelBehaviour _levelBehaviour;
    protected int _levelId;

    protected LevelViewDataPoint _currentPoint;
    protected LevelViewDataPoint _nextPoint;
    protected LevelViewDataPoint _nextTappablePoint;

    public virtual void Init()
    {
        _levelBehaviour = GetComponent<LevelBehaviour>();
        _levelId = _viewModel.LevelId;

        _currentPoint = null;
        _nextPoint = null;
        _nextTappablePoint = null;
    }

    public virtual void Tap()
    {
    }

    public virtual void Stop()
    {
    }

    protected virtual void ProcessUpdate()
    {
    }

    // The engine calls the most derived Update, so this one runs instead of ViewBehaviour's.
    void Update()
    {
        ProcessUpdate();
    }

    /// <summary>
    /// The first call puts the dot's segment at the start point; each later call moves one point on.
    /// The dot goes on from where it is after a miss as after a hit, so isMiss changes nothing here.
    /// </summary>
    protected void SetNextPoints(bool isMiss)
    {
        var data = _levelBehaviour.LevelViewData;

        _currentPoint = _currentPoint == null ? data.GetStartPoint() : _nextPoint;

        _nextPoint = data.GetNextPoint(_currentPoint);
        if (_nextPoint == null)
        {
            _nextPoint = data.GetEndPoint();
        }

        _nextTappablePoint = data.GetNextTappablePoint(_currentPoint);
        if (_nextTappablePoint == null)
        {
            _nextTappablePoint = data.GetEndPoint();
        }
    }
}

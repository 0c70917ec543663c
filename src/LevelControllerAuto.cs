/*
 * Replays a saved attempt as a looping animation. Init measures the whole path in world space, and
 * InitAutoTween turns each pair of consecutive points into a segment shifted by the saved
 * per-point offsets. ProcessAutoTweenTo then grows one segment's shape at a time and starts the
 * next from its completion callback. After the last segment every shape is hidden and the replay
 * starts over, so it loops until Stop kills the tween. A tap on an unfinished level hands control
 * to LevelControllerManualGame.
 */
using System.Collections.Generic;
using DG.Tweening;
using Belvolix.Model;
using UnityEngine;

public class LevelControllerAuto : LevelController
{
    /// <summary>
    /// One replayed segment. From and To are its offset-adjusted world ends, and CurrentFrom and
    /// CurrentTo are the ends drawn on the current frame. OrderTo is the order of the target point,
    /// and Hit marks a zero saved offset for it.
    /// </summary>
    public class AutoTweenStructData
    {
        public Vector3 From;
        public Vector3 To;
        public LevelBehaviour.PlayerShapeStuct Shape;
        public Vector3 CurrentFrom;
        public Vector3 CurrentTo;
        public int OrderTo;
        public bool Hit;
    }
    private Vector3 _shapeStartPos;
    private int _index;
    private float _totalDistance;

    private Tweener autoTweenerBack;
    private Tweener autoTweener;
    private Vector3 autoPos;
    private Vector3 autoPosBack;

    protected List<AutoTweenStructData> autoTweenShapes;

    public override void Init()
    {
        base.Init();
        _index = 0;
        _totalDistance = 0;
        _levelBehaviour.HidePointsExceptFirst();

        var startPoint = _levelBehaviour.LevelViewData.GetStartPoint();
        var endPoint = _levelBehaviour.LevelViewData.GetEndPoint();
        var tempPoint = startPoint;
        var nextPoint = _levelBehaviour.LevelViewData.GetNextPoint(tempPoint);
        // Sums the world distances from the start point to the end point. If GetNextPoint runs out
        // before the end point, the last step jumps straight to the end point, so the walk still
        // ends.
        while (true)
        {
            var tempVector = _levelBehaviour.LevelViewData.GetWorldPos(tempPoint.position, _levelBehaviour.Camera);
            var nextVector = _levelBehaviour.LevelViewData.GetWorldPos(nextPoint.position, _levelBehaviour.Camera);
            _totalDistance += Vector3.Distance(nextVector, tempVector);

            if (nextPoint == endPoint)
            {
                break;
            }

            tempPoint = nextPoint;
            nextPoint = _levelBehaviour.LevelViewData.GetNextPoint(nextPoint);
            if (nextPoint == null)
            {
                nextPoint = endPoint;
            }
        }

        // GetTweenTime divides by this total, so a path whose points all share one position gets 1
        // instead of 0.
        if (_totalDistance == 0)
        {
            _totalDistance = 1;
        }

        InitAutoTween();
    }

    protected virtual void InitAutoTween()
    {
        if (autoTweenShapes == null)
        {
            autoTweenShapes = new List<AutoTweenStructData>();
        }

        autoTweenShapes.Clear();

        var index = 0;
        var playerPoint = _levelBehaviour.LevelViewData.GetStartPoint();
        while (playerPoint != null)
        {
            var nextPoint = _levelBehaviour.LevelViewData.GetNextPoint(playerPoint);
            var fromPos = playerPoint.position;
            // The last point closes the contour back to the start point. Clearing playerPoint ends
            // the loop once this segment is added.
            if (nextPoint == null)
            {
                nextPoint = _levelBehaviour.LevelViewData.GetStartPoint();
                playerPoint = null;
            }

            var toPos = nextPoint.position;
            var hit = false;

            var userLevel = _model.GameModel.GetLevel(_levelId);
            if (userLevel != null)
            {
                // Offsets are indexed by segment: segment i starts shifted by the offset saved for
                // point i-1 and ends shifted by offset i. This replays where the dot actually was
                // rather than the ideal point. The first segment starts on the start point itself.
                if (index > 0)
                {
                    fromPos.x -= userLevel.Points[index - 1].x;
                    fromPos.y -= userLevel.Points[index - 1].y;
                }

                // The segment into the end point stays unshifted and keeps Hit false. If fewer
                // offsets were saved than there are segments, building stops here and the replay
                // is shorter than the path.
                if (nextPoint != _levelBehaviour.LevelViewData.GetEndPoint())
                {
                    if (index >= userLevel.Points.Count)
                    {
                        break;
                    }

                    toPos.x -= userLevel.Points[index].x;
                    toPos.y -= userLevel.Points[index].y;

                    // The manual controller records a zero offset for every hit and every passed
                    // skip point, so a zero is replayed as a hit.
                    if (userLevel.Points[index].x == 0 && userLevel.Points[index].y == 0)
                    {
                        hit = true;
                    }
                }
            }

            var order = nextPoint.order;

            var tweenData = new AutoTweenStructData
            {
                From = _levelBehaviour.LevelViewData.GetWorldPos(fromPos, _levelBehaviour.Camera),
                To = _levelBehaviour.LevelViewData.GetWorldPos(toPos, _levelBehaviour.Camera),
                Shape = _levelBehaviour.CreatePlayerShape(),
                Hit = hit,
                OrderTo = order
            };
            autoTweenShapes.Add(tweenData);

            index++;
            if (playerPoint != null)
            {
                playerPoint = nextPoint;
            }
        }

        // CurrentFrom must be set before a segment's tween draws from it.
        foreach (var tween in autoTweenShapes)
        {
            tween.CurrentTo = tween.To;
            tween.CurrentFrom = tween.From;
        }

        _levelBehaviour.HidePointsExceptFirst();

        // A saved attempt with no offsets builds no segment, so there is nothing to replay.
        if (autoTweenShapes.Count == 0)
        {
            return;
        }

        var firstShape = autoTweenShapes[0];
        ProcessAutoTweenTo(firstShape);
    }

    /// <summary>
    /// A segment's share of the total path length, times 10 seconds, so one loop lasts about 10
    /// seconds. For example, a 2-unit segment on an 8-unit path takes 2.5 s.
    /// </summary>
    protected virtual float GetTweenTime(Vector3 from, Vector3 to)
    {
        return Vector3.Distance(from, to) / _totalDistance * 10f;
    }

    protected void ProcessAutoTweenTo(AutoTweenStructData data)
    {
        var time = GetTweenTime(data.From, data.To);
        // Only one replay tween runs at a time: the one still held is killed before the new one is
        // stored.
        autoTweener?.Kill();
        data.CurrentTo = data.From;
        autoTweener = DOTween.To(()=> data.CurrentTo, 
                x => data.CurrentTo = x, data.To, time)
            .SetEase(Ease.Linear).OnUpdate(() =>
        {
            _levelBehaviour.DrawShape(data.Shape, data.CurrentFrom, data.CurrentTo);
            OnShapeUpdate(data.CurrentTo, data.To);
        })
        .OnComplete(() =>
            {
                var next = autoTweenShapes.IndexOf(data) + 1;
                if (next >= autoTweenShapes.Count)
                {
                    // At the end of a loop every shape is reset and hidden, so the next pass
                    // redraws the contour from nothing.
                    foreach (var shape in autoTweenShapes)
                    {
                        shape.CurrentTo = shape.To;
                        shape.CurrentFrom = shape.From;
                        shape.Shape.Shape.gameObject.SetActive(false);
                    }
                    _levelBehaviour.HidePointsExceptFirst();
                    next = 0;

                    OnLoopFinished();
                }

                // Targets with order 0, or with no point behaviour, get no star. For any other
                // target the star shows Hit, and a miss also shows the miss text at that point.
                if (data.OrderTo > 0 && _levelBehaviour.GetLevelPointBehaviour(data.OrderTo) != null)
                {
                    var levelPoint = _levelBehaviour.GetLevelPointBehaviour(data.OrderTo);
                    levelPoint.StarOn.gameObject.SetActive(data.Hit);
                    levelPoint.StarOff.gameObject.SetActive(!data.Hit);

                    if (!data.Hit)
                    {
                        _levelBehaviour.ShowMissText(_levelBehaviour.LevelViewData.GetPoint(data.OrderTo));
                    }
                }

                ProcessAutoTweenTo(autoTweenShapes[next]);

                OnNextPoint(autoTweenShapes[next]);
            });
    }

    protected virtual void OnShapeUpdate(Vector3 currentPos, Vector3 finalPos)
    {
    }

    protected virtual void OnNextPoint(AutoTweenStructData data)
    {

    }

    protected virtual void OnLoopFinished()
    {
        if (_viewModel.ActionLevelAutoplayContourLoop != null)
        {
            _viewModel.ActionLevelAutoplayContourLoop();
        }
    }

    /// <summary>
    /// A live attempt starts only if the level is unfinished and CommandLevelStart returns true.
    /// The dot's tweens are killed first so they stop moving it.
    /// </summary>
    public override void Tap()
    {
        _levelBehaviour.ClearRotation();

        var level = _model.GameModel.GetLevel(_levelId);
        if (level == null || !level.IsFinished)
        {
            if (_model.CommandLevelStart(_levelId))
            {
                if (_levelBehaviour.CurrentPlayerPoint != null)
                {
                    _levelBehaviour.CurrentPlayerPoint.transform.DOKill();
                }
                _levelBehaviour.HidePointsExceptFirst();
                _levelBehaviour.AddController<LevelControllerManualGame>().StartGame();
            }
        }
    }

    /// <summary>
    /// Without this the completion chain keeps starting new segments.
    /// </summary>
    public override void Stop()
    {
        autoTweener?.Kill();
        if (_levelBehaviour.CurrentPlayerPoint != null)
        {
            _levelBehaviour.CurrentPlayerPoint.transform.DOKill();
        }
    }
}

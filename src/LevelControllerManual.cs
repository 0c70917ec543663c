/*
 * Runs a live attempt: each frame the dot moves along its facing toward the next point, and each
 * tap judges whether the dot is close enough to the next tappable point. Every point passed adds
 * one entry to LevelProgressData.UserPointsDiff. Hits and skip points add zero, and misses add the
 * dot's offset from the target; these are the offsets LevelControllerAuto subtracts when
 * replaying. LevelState gates both Tap and ProcessUpdate. Ready waits for a tap that calls
 * StartGame, Playing moves the dot and judges taps, Ending glides the dot to the end point once
 * and calls FinishLevel, and RollingBack does nothing.
 */
using System.Collections.Generic;
using DG.Tweening;
using Belvolix.Model;
using Belvolix.Model.Data;
using Belvolix.MakeShapes.ViewModel;
using UnityEngine;

public class LevelControllerManual : LevelController
{
    public LevelProgressData LevelProgressData;
    /// <summary>
    /// Per-frame speed factor. It is 1 normally, NearpointSpeed near a tappable point, or the
    /// tutorial distance, and 0 is moved as 1.
    /// </summary>
    private float _speedKoef;

    /// <summary>
    /// World position where the shape being drawn begins. It is reset each time the dot starts a
    /// new segment.
    /// </summary>
    private Vector3 _shapeStartPos;
    public LevelStateEnum LevelState;

    public enum LevelStateEnum
    {
        Ready,
        Playing,
        Ending,
        RollingBack
    }

    /// <summary>
    /// Hit radius on level 1. It replaces NearpointDiameter both for judging taps and for showing
    /// the tutorial hand.
    /// </summary>
    private const float tutorialArea = 0.4f;
    private bool _wasShake;
    private float _tutorialSpeed;
    /// <summary>
    /// Guards the ending glide so ProcessUpdate starts its tween only once.
    /// </summary>
    private bool _endingInProcess;

    public override void Init()
    {
        base.Init();
        _speedKoef = 0;
        LevelState = LevelStateEnum.Playing;

        LevelProgressData = new LevelProgressData();
        LevelProgressData.UserPointsDiff = new List<Vector2>();
        LevelProgressData.TotalTaps = _levelBehaviour.LevelViewData.GetTappablePoints() - 1;

        // A new attempt begins here, so the player layer drops the shapes of any earlier one.
        _levelBehaviour.ClearPlayerShapes();
        _levelBehaviour.CreatePlayerShape();

        // Must run before the dot is placed, because the placement below reads _currentPoint and
        // _nextPoint.
        SetNextPoints(false);

        // The dot starts on the current point facing the next one, so moving along its forward
        // vector in ProcessUpdate follows the segment.
        _levelBehaviour.CurrentPlayerPoint =
            GameObject.Instantiate(_levelBehaviour.PlayerPointPrefab, _levelBehaviour.PlayerParent);
        _levelBehaviour.CurrentPlayerPoint.transform.position = _levelBehaviour.LevelViewData.GetWorldPos(_currentPoint.position, _levelBehaviour.Camera);
        _levelBehaviour.CurrentPlayerPoint.transform.LookAt(_levelBehaviour.LevelViewData.GetWorldPos(_nextPoint.position, _levelBehaviour.Camera));
        _shapeStartPos = _levelBehaviour.CurrentPlayerPoint.transform.position;
    }

    public void StartGame()
    {
        // Init is virtual and re-run here, so a restart drops the previous attempt's progress and
        // shapes. Subclasses that leave the state Ready are switched to Playing just below.
        Init();
        _levelBehaviour.ClearRotation();

        LevelState = LevelStateEnum.Playing;

        ILevelModel level = _model.GameModel.GetLevel(_levelId);
        if (level == null || !level.IsFinished)
        {
            _model.CommandLevelStart(_levelId);
        }

        if (_viewModel.ActionLevelStart != null)
        {
            _viewModel.ActionLevelStart();
        }

        _levelBehaviour.ActivateParticles1(true);

        _levelBehaviour.TweenPoint(_levelBehaviour.LevelViewData.GetNextPoint(_levelBehaviour.LevelViewData.GetStartPoint()).order, _levelBehaviour.LevelViewData.GetStartPoint().order);

        if (_levelBehaviour.LevelViewData.LevelId == 1)
        {
            if (_viewModel.ActionTutorialStart != null)
            {
                _viewModel.ActionTutorialStart();
            }
        }
    }

    public override void Tap()
    {
        _levelBehaviour.ClearRotation();

        // In Ready the first tap only starts the game and judges nothing.
        if (LevelState == LevelStateEnum.Ready)
        {
            StartGame();
            return;
        }

        if (LevelState != LevelStateEnum.Playing)
        {
            return;
        }

        // On level 1 a tap ends the hand animation that ProcessUpdate started when the dot came
        // near.
        if(_levelBehaviour.LevelViewData.LevelId == 1)
        {
            if(_wasShake)
            {
                _wasShake = false;

                _levelBehaviour.TutorialHand.StopAnim();

                if (_viewModel.ActionTutorialTapEnd != null)
                {
                    _viewModel.ActionTutorialTapEnd();
                }
            }
        }

        // A tap before the dot reached a skip point passes the skip points first, each with a zero offset.
        while (_nextPoint != _nextTappablePoint)
        {
            LevelProgressData.UserPointsDiff.Add(Vector2.zero);
            SetNextPoints(false);
        }

        Vector3 nextViewPoint = _levelBehaviour.LevelViewData.GetWorldPos(_nextTappablePoint.position, _levelBehaviour.Camera);
        float distance = Mathf.Abs(Vector3.Distance(_levelBehaviour.CurrentPlayerPoint.transform.position, nextViewPoint));
        bool isMiss = false;

        bool hit = distance < _levelBehaviour.LevelViewData.NearpointDiameter;
        if(_levelBehaviour.LevelViewData.LevelId == 1) hit = distance < tutorialArea;
        if (hit)
        {
            LevelProgressData.HitTaps++;
            // userOffset = Zero if target is succeeded
            LevelProgressData.UserPointsDiff.Add(Vector2.zero);

            _levelBehaviour.SetHit(_nextPoint.order);
            _levelBehaviour.ShowStarOn(_nextPoint.order);

            _levelBehaviour.PlayParticles2(_levelBehaviour.CurrentPlayerPoint.transform.position);
            
            // set current position to next position 
            _levelBehaviour.CurrentPlayerPoint.transform.position = nextViewPoint;
            _levelBehaviour.DrawShape(_levelBehaviour.CurrentPlayerShape, _shapeStartPos,
                _levelBehaviour.CurrentPlayerPoint.transform.position);
        }
        else
        {
            // A tutorial miss is neither recorded nor advanced past, so the dot keeps heading for
            // the same point.
            if(_levelBehaviour.LevelViewData.LevelId == 1)
            {
                if (_viewModel.ActionTutorialTapMiss != null)
                {
                    _viewModel.ActionTutorialTapMiss();
                }

                return;
            }

            LevelProgressData.MissTaps++;
            var pos = LevelViewData.GetScreenPos(_levelBehaviour.CurrentPlayerPoint.transform.position, _levelBehaviour.Camera);

            // The dot's screen position is scaled to the reference resolution that point positions
            // use. With SCREEN_WIDTH 1080 and SCREEN_REF_WIDTH 720, a dot at screen x 540 becomes
            // 360, and a target at x 400 stores an offset of 40.
            float differenceX = pos.x / ViewModel.SCREEN_WIDTH * ViewModel.SCREEN_REF_WIDTH;
            float differenceY = pos.y / ViewModel.SCREEN_HEIGHT * ViewModel.SCREEN_REF_HEIGHT;

            LevelProgressData.UserPointsDiff.Add(new Vector2(_nextTappablePoint.position.x - differenceX, _nextTappablePoint.position.y - differenceY));
            isMiss = true;
            _levelBehaviour.ShowMissText(_nextTappablePoint);
        }

        // After SetNextPoints, the point marker tween, a fresh shape and the dot's heading all
        // switch to the new segment.
        SetNextPoints(isMiss);

        if (_nextPoint != null)
        {
            LevelViewDataPoint prevPoint = _levelBehaviour.LevelViewData.GetPrevPoint(_nextPoint);
            _levelBehaviour.TweenPoint(_nextTappablePoint.order, prevPoint != null ? prevPoint.order : -1);
        }

        _levelBehaviour.CreatePlayerShape();
        _levelBehaviour.CurrentPlayerPoint.transform.LookAt(_levelBehaviour.LevelViewData.GetWorldPos(_nextPoint.position, _levelBehaviour.Camera));
        _shapeStartPos = _levelBehaviour.CurrentPlayerPoint.transform.position;

        // The end point needs no tap: ProcessUpdate glides the dot onto it.
        if (_nextPoint == _levelBehaviour.LevelViewData.GetEndPoint())
        {
            LevelState = LevelStateEnum.Ending;
        }

        if (_viewModel != null && _viewModel.ActionLevelTap != null)
        {
            _viewModel.ActionLevelTap();
        }
    }

    Vector3 _tweenEndingValue;
    /// <summary>
    /// Moves the dot each frame while Playing, and runs the one-time end glide while Ending.
    /// </summary>
    protected override void ProcessUpdate()
    {
        _levelBehaviour.ClearRotation();

        if (LevelState == LevelStateEnum.Ready || LevelState == LevelStateEnum.RollingBack)
        {
            return;
        }

        if (LevelState == LevelStateEnum.Ending)
        {
            if(_endingInProcess)
            {
                return;
            }

            _endingInProcess = true;

            Vector3 nextViewPoint = _levelBehaviour.LevelViewData.GetWorldPos(_nextPoint.position, _levelBehaviour.Camera);

            _tweenEndingValue = _levelBehaviour.CurrentPlayerPoint.transform.position;

            // Glides the dot to the end point over 0.3 s while redrawing the last shape.
            // FinishLevel then gets 0, which the subclasses treat as reaching the end.
            DOTween.To(() => _tweenEndingValue,
                x => _tweenEndingValue = x,
                nextViewPoint, 0.3f)
                .OnUpdate(() =>
                {
                    _levelBehaviour.ClearRotation();
                    _levelBehaviour.CurrentPlayerPoint.transform.position = _tweenEndingValue;
                    _levelBehaviour.DrawShape(_levelBehaviour.CurrentPlayerShape, _shapeStartPos,
                        _levelBehaviour.CurrentPlayerPoint.transform.position);
                })
                .OnComplete(() =>
                {
                    if (_levelBehaviour.FinishedParticle != null)
                    {
                        _levelBehaviour.FinishedParticle.gameObject.SetActive(true);
                        _levelBehaviour.FinishedParticle.Play();
                        _levelBehaviour.FinishedParticle.transform.position = _tweenEndingValue;
                    }

                    _endingInProcess = false;
                    _tweenEndingValue = Vector3.zero;
                    FinishLevel(0);
                });

            return;
        }

        Vector3 nextTappableViewPoint = _levelBehaviour.LevelViewData.GetWorldPos(_nextTappablePoint.position, _levelBehaviour.Camera);
        float distance = Mathf.Abs(Vector3.Distance(_levelBehaviour.CurrentPlayerPoint.transform.position, nextTappableViewPoint));

        _tutorialSpeed = 0;

        // Within 0.4 of the target on level 1, the hand animation starts once and the speed factor
        // becomes the distance itself. The dot therefore slows as it closes in: at 0.2 it moves at
        // a fifth of LevelSpeed.
        if (_levelBehaviour.LevelViewData.LevelId == 1 && distance < tutorialArea)
        {
            if(!_wasShake)
            {
                _wasShake = true;
                _levelBehaviour.TutorialHand.AnimClick(nextTappableViewPoint);

                if (_viewModel.ActionTutorialTapStart != null)
                {
                    _viewModel.ActionTutorialTapStart();
                }
            }
            _tutorialSpeed = distance;
        }

        // Skip points need no tap. Within 0.05 the dot snaps onto one, starts a new segment and
        // records a zero offset, just as a hit would.
        if (_nextPoint.skipPoint == true && Vector3.Distance(_levelBehaviour.CurrentPlayerPoint.transform.position, _levelBehaviour.LevelViewData.GetWorldPos(_nextPoint.position, _levelBehaviour.Camera)) <= 0.05f)
        {
            _levelBehaviour.CurrentPlayerPoint.transform.position = _levelBehaviour.LevelViewData.GetWorldPos(_nextPoint.position, _levelBehaviour.Camera);
            _levelBehaviour.DrawShape(_levelBehaviour.CurrentPlayerShape, _shapeStartPos, _levelBehaviour.CurrentPlayerPoint.transform.position);

            SetNextPoints(false);

            _levelBehaviour.CreatePlayerShape();
            _levelBehaviour.CurrentPlayerPoint.transform.LookAt(_levelBehaviour.LevelViewData.GetWorldPos(_nextPoint.position, _levelBehaviour.Camera));
            _shapeStartPos = _levelBehaviour.CurrentPlayerPoint.transform.position;

            LevelProgressData.UserPointsDiff.Add(Vector2.zero);
            return;
        }

        _speedKoef = 1;

        // Near a tappable point the dot moves at NearpointSpeed, while skip points keep full
        // speed.
        if (_nextPoint.skipPoint == false && distance <= _levelBehaviour.LevelViewData.NearpointDiameter)
        {
            _speedKoef = _levelBehaviour.LevelViewData.NearpointSpeed;
        }

        if(_tutorialSpeed != 0)
        {
            _speedKoef = _tutorialSpeed;
        }

        _levelBehaviour.GetLevelPointBehaviour(_nextTappablePoint.order).SetDistance(distance);

        // A factor of 0, which comes from a tutorial distance of exactly 0, is treated as 1 so the
        // dot never stalls.
        float forwardDistance = _levelBehaviour.LevelViewData.LevelSpeed * Time.deltaTime * (_speedKoef == 0 ? 1 : _speedKoef);
        _levelBehaviour.CurrentPlayerPoint.transform.position += _levelBehaviour.CurrentPlayerPoint.transform.forward *
                                                                 forwardDistance;
        _levelBehaviour.DrawShape(_levelBehaviour.CurrentPlayerShape, _shapeStartPos, _levelBehaviour.CurrentPlayerPoint.transform.position);

        // A dot that leaves the screen is judged as a tap at its current position, so it cannot
        // travel on forever.
        if (LevelState != LevelStateEnum.Ending)
        {
            Vector3 playerScreenPos =
                LevelViewData.GetScreenPos(_levelBehaviour.CurrentPlayerPoint.transform.position, _levelBehaviour.Camera);
            if (playerScreenPos.x < 0 || playerScreenPos.x > ViewModel.SCREEN_WIDTH ||
                playerScreenPos.y < 0 || playerScreenPos.y > ViewModel.SCREEN_HEIGHT)
                Tap();
        }
    }

    /// <summary>
    /// The base step only clears the ending guard and the glide value; subclasses decide what
    /// finishing means.
    /// </summary>
    protected virtual void FinishLevel(float distance, bool forceRollback = false)
    {
        _endingInProcess = false;
        _tweenEndingValue = Vector3.zero;
    }

    protected void Rollback()
    {
    }

    /// <summary>
    /// On level 1, stopping also closes the tutorial.
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        if (_levelBehaviour.LevelViewData.LevelId == 1)
        {
            if (_viewModel.ActionTutorialEnd != null)
            {
                _viewModel.ActionTutorialEnd();
            }
        }
    }
}

/*
 * Wraps a live attempt for real play. It waits in Ready, and it saves the score and recorded
 * offsets through CommandSetScoreIfGreater after every tap and again at the end. On reaching the
 * end point it rolls the drawn shapes back if the score is below goal1. If the model's score for
 * the level then reaches goal1, a LevelControllerAuto is added for the replay.
 */
using System.Collections.Generic;
using Belvolix.Model;
using Belvolix.Model.Data;
using UnityEngine;

public class LevelControllerManualGame : LevelControllerManual
{
    public override void Init()
    {
        base.Init();
        LevelState = LevelStateEnum.Ready;
        _levelBehaviour.TweenPoint(_levelBehaviour.LevelViewData.GetStartPoint().order, -1);
    }

    public override void Tap()
    {
        base.Tap();
        List<LevelDataPoint> targetsDataPoints = new List<LevelDataPoint>();
        foreach (var diffPoint in LevelProgressData.UserPointsDiff)
        {
            // Offsets are truncated to whole units when saved.
            targetsDataPoints.Add(new LevelDataPoint() { x = (int)diffPoint.x, y = (int)diffPoint.y });
        }

        _model.CommandSetScoreIfGreater(_levelId, LevelProgressData.Score, targetsDataPoints);
    }

    protected override void FinishLevel(float distance, bool forceRollback = false)
    {
        base.FinishLevel(distance);

        // Finishing acts only at the end point (distance under 0.05) or when forced. A forced
        // reset always rolls back, whatever the score.
        if (distance < 0.05f | forceRollback)
        {
            if (LevelProgressData.Score < _definitions.Levels.GetById(_levelId).goal1 | forceRollback)
            {
                float distanceSum = 0f;
                foreach (var playerShape in _levelBehaviour.PlayerShapes)
                {
                    distanceSum += Vector3.Distance(playerShape.From, playerShape.To);
                }
                // RollingBack keeps ProcessUpdate and Tap idle until the rollback callback ends
                // the level.
                LevelState = LevelStateEnum.RollingBack;
                _levelBehaviour.RollbackPlayerShapes(()=> {
                    _levelBehaviour.HidePointsExceptFirst();
                    EndLevel();
                }, distanceSum, _currentPoint.order);
            }
            else
            {
                EndLevel();
            }
        }
    }

    private void EndLevel()
    {
        LevelState = LevelStateEnum.Ready;
        _levelBehaviour.ClearPlayerShapes();
        _levelBehaviour.ActivateParticles1(false);
        List<LevelDataPoint> targetsDataPoints = new List<LevelDataPoint>();
        foreach (var diffPoint in LevelProgressData.UserPointsDiff)
        {
            targetsDataPoints.Add(new LevelDataPoint() { x = (int)diffPoint.x, y = (int)diffPoint.y });
        }

        _model.CommandSetScoreIfGreater(_levelId, LevelProgressData.Score, targetsDataPoints);

        if (_viewModel.ActionLevelFinished != null)
        {
            _viewModel.ActionLevelFinished();
        }

        // This reads the score stored in the model, not LevelProgressData.Score.
        if (_model.GameModel.GetLevel(_levelId).Score >= _definitions.Levels.GetById(_levelId).goal1)
        {
            _levelBehaviour.AddController<LevelControllerAuto>();
        }
    }

    public void ResetCurrentGame(bool forceRollback = false)
    {
        FinishLevel(0f, forceRollback);
    }
}

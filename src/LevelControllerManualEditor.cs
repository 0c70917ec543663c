/*
 * Drives the manual controller from an editor. It starts in Ready, EditorUpdate runs one
 * ProcessUpdate step per call, and a finish at the end point returns it to Ready.
 */
using Belvolix.Model;
using Belvolix.Model.Data;
using UnityEngine;

public class LevelControllerManualEditor : LevelControllerManual
{
    public override void Init()
    {
        base.Init();
        LevelState = LevelStateEnum.Ready;
    }

    protected override void FinishLevel(float distance, bool forceRollback = false)
    {
        base.FinishLevel(distance);

        if (distance < 0.05f)
        {
            LevelState = LevelStateEnum.Ready;
        }
    }

    public void EditorUpdate()
    {
        ProcessUpdate();
    }
}

/*
 * Each DrawList call rebuilds the stage elements from scratch, so redrawing never stacks them.
 * GetLevel searches those elements stage by stage, and SelectLevel opens a level through the view
 * model.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level list of the main screen: one stage element per stage of the definitions, in their
/// order, each holding its levels in definitions order.
/// </summary>
public class LevelsList : ViewBehaviour
{
    public UILevelListStage StagePrefab;
    public Transform Content;

    private List<UILevelListStage> _stages = new List<UILevelListStage>();

    public void DrawList()
    {
        // Old elements are destroyed before the list is cleared; clearing alone would leave them
        // on screen under the new ones.
        foreach (var stage in _stages)
        {
            Destroy(stage.gameObject);
        }

        _stages.Clear();

        foreach (var stageData in _definitions.Stages)
        {
            var levelIds = new List<int>();

            // Every stage scans all levels, so a level whose stage matches no stage entry gets no
            // element.
            foreach (var levelData in _definitions.Levels)
            {
                if (levelData.stage == stageData.id)
                {
                    levelIds.Add(levelData.id);
                }
            }

            var stage = Instantiate(StagePrefab, Content);
            stage.StageId = stageData.id;
            stage.LevelIds = levelIds;
            stage.LevelsList = this;
            _stages.Add(stage);
        }
    }

    public UILevelListLevel GetLevel(int levelId)
    {
        foreach (var stage in _stages)
        {
            var level = stage.GetLevel(levelId);

            if (level != null)
            {
                return level;
            }
        }

        // Also reached before the first DrawList, while no stages exist.
        return null;
    }

    public void SelectLevel(int levelId)
    {
        // Passing false lets the level open as a replay of its best attempt when the model allows
        // autoplay.
        _viewModel.ShowLevel(levelId, false);
    }
}

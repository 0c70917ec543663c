/*
 * Draws one stage of the level list in one of three states: unlocked, buyable for a coin price, or
 * locked. Only an unlocked stage creates a UILevelListLevel for each id in LevelIds. It also keeps
 * these entries so GetLevel can find one by level id.
 */
using System.Collections.Generic;
using TMPro;
using Belvolix;
using UnityEngine;
using UnityEngine.UI;

/**
 * For managment of each stage, an instance of this class is created.
 */
public class UILevelListStage : ViewBehaviour
{
    public UILevelListLevel LevelPrefab;
    public Transform Content;
    public GameObject Unlocked;
    public GameObject Buyable; // unlocked for price
    public GameObject Locked;
    public TextMeshProUGUI CoinsPrice;
    public Sprite[] BgSprites;
    
    [HideInInspector] public int StageId;
    [HideInInspector] public List<int> LevelIds; 
    [HideInInspector] public LevelsList LevelsList;
    /// <summary>
    /// Holds only the entries made by the last Draw and stays empty for a locked or buyable stage.
    /// </summary>
    List<UILevelListLevel> _levels;
    
    // Start is called before the first frame update
    void Start()
    {
        Draw();
    }
    
    public void Draw()
    {
        _levels = new List<UILevelListLevel>();
        Unlocked.gameObject.SetActive(false);
        Buyable.gameObject.SetActive(false);
        Locked.gameObject.SetActive(false);
        if (_model.GameModel.IsStageLocked(StageId))
        {
            // Show price
            if (_model.GameModel.IsStageBuyable(StageId))
            {
                Buyable.gameObject.SetActive(true);
                CoinsPrice.text = FormatDouble(_definitions.Stages.GetById(StageId).price);
            }
            else
            {
                Locked.gameObject.SetActive(true);
            }
        }
        else
        {
            Unlocked.gameObject.SetActive(true);
            foreach (var levelId in LevelIds)
            {
                // Each entry is drawn here right away and again by its own Start, which can draw
                // it locked if its unlock is still pending.
                var level = Instantiate(LevelPrefab, Content);
                level.LevelId = levelId;
                level.LevelsList = LevelsList;
                level.DrawByModel();
                _levels.Add(level);
            }
        }
    }

    /// <summary>
    /// Linear search by level id. It returns null when the id is not in this stage or the stage was
    /// not drawn unlocked.
    /// </summary>
    public UILevelListLevel GetLevel(int levelId)
    {
        foreach (var l in _levels)
        {
            if (l.LevelId == levelId)
            {
                return l;
            }
        }

        return null;
    }

}

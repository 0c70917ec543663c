/*
 * Owns the saved GameData and the Definitions, answers rule queries (stage and level locks, stars,
 * autoplay, retries) and applies commands that change the data. Init must run before any other
 * member, since all of them read those two objects. Init can be called again with new data, and
 * the action properties survive that, which MainApp.Restart relies on. Commands that raise the
 * star total invoke OnStarsIncreased, which the view model uses to find levels that just unlocked.
 * Serialize gives the JSON that MainApp writes to the save file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvolix.Model.Data;
using UnityEngine;

namespace Belvolix.Model
{
    public class MainModel : IModel, IGameModel
    {
        private GameData _data;
        private Definitions _definitions;

        public void Init(GameData gameData, Definitions definitions)
        {
            _data = gameData;
            _definitions = definitions;
        }

        public void Update()
        {
            // MainApp calls this every frame, so LastTimestamp holds the latest UTC seconds when
            // the data is saved.
            _data.LastTimestamp = ServerTime.GetTimestamp();
        }

        public string Serialize()
        {
            return JsonUtility.ToJson(_data);
        }

        public IGameModel GameModel
        {
            get { return this; }
        }

        public Action OnRetryVideoPlayedChanged { get; set; }
        public Action OnStarsIncreased { get; set; }
        public Action OnLanguageChanged { get; set; }

        #region IGameModel

        public string Id
        {
            get { return _data.Id; }
        }

        public double LastTimestamp
        {
            get { return _data.LastTimestamp; }
        }

        public bool OfflineCoinsConfirmed
        {
            get { return _data.OfflineCoinsConfirmed; }
        }

        public bool Music
        {
            get { return _data.Music; }
        }

        public IEnumerable<ILevelModel> Levels
        {
            // Select is lazy. Each enumeration builds new LevelModel objects over the live
            // entries, and only levels started at least once appear.
            get { return _data.Levels.Select(CreateLevelModel); }
        }

        /// <summary>
        /// Stages open in definitions order: the first always, each next one once every level of
        /// the one before has its first goal.
        /// </summary>
        public IEnumerable<int> UnlockedStages
        {
            get
            {
                // Worked case: stages A, B, C. A always opens. B opens only if every level of A
                // has its first goal. If one level of A has none, the loop breaks and C is never
                // checked. A stage with no levels counts as complete, since All on nothing is
                // true.
                var open = new List<int>();
                foreach (var stage in _definitions.Stages)
                {
                    if (open.Count > 0 && !_definitions.Levels.Where(level => level.stage == open[open.Count - 1]).All(level => IsFirstGoalCompleted(level.id)))
                    {
                        break;
                    }

                    open.Add(stage.id);
                }

                return open;
            }
        }

        public ILevelModel GetLevel(int levelId)
        {
            var data = FindLevel(levelId);
            return data == null ? null : CreateLevelModel(data);
        }

        public bool IsStageLocked(int stageId)
        {
            return !UnlockedStages.Contains(stageId);
        }

        public bool IsStageBuyable(int stageId)
        {
            var stages = _definitions.Stages.Select(stage => stage.id).ToList();
            var index = stages.IndexOf(stageId);
            // True only for a locked stage whose predecessor in definitions order is open. The
            // first stage (index 0) and an unknown id (index -1) are never buyable.
            return index > 0 && IsStageLocked(stageId) && !IsStageLocked(stages[index - 1]);
        }

        public bool IsLevelLocked(int levelId)
        {
            var level = _definitions.Levels.GetById(levelId);
            // An id missing from the sheets counts as locked. Otherwise the stage must be open and
            // the star total must reach unlock_price; e.g. a price of 5 with 4 stars stays locked.
            return level == null || IsStageLocked(level.stage) || GetTotalStars() < level.unlock_price;
        }

        /// <summary>
        /// Walks levels in definitions order and returns the first one after currentLevelId that is
        /// open and not finished. If there is none, or the id is not in the sheets, currentLevelId
        /// comes back. The flag is set after the check, so the current level itself is never
        /// returned from the loop.
        /// </summary>
        public int GetUnfinishedLevel(int currentLevelId)
        {
            var after = false;
            foreach (var level in _definitions.Levels)
            {
                if (after && !IsLevelLocked(level.id) && !IsFinished(level.id))
                {
                    return level.id;
                }

                after |= level.id == currentLevelId;
            }

            return currentLevelId;
        }

        public bool CanAutoplay(int levelId)
        {
            // Replay needs a saved attempt that reached the first goal; a started level below it
            // still plays manually.
            return IsFirstGoalCompleted(levelId);
        }

        public bool CanManualPlay(int levelId)
        {
            return !IsLevelLocked(levelId) && !IsFinished(levelId);
        }

        public int GetTotalStars()
        {
            // Levels without a definition add 0 stars, so the total is the stars of defined,
            // started levels plus video reward stars.
            return Levels.Sum(level => level.GetStars()) + _data.RewardForVideaAds;
        }

        public bool WasVideoPlayedForLevel(int levelId)
        {
            return _data.VideoPlayedLevels.Contains(levelId);
        }

        public int RetryUsed
        {
            get { return _data.RetryUsed; }
        }

        public int LastLevelPlayed
        {
            get { return _data.LastLevelPlayed; }
        }

        public int RewardForVideaAds
        {
            get { return _data.RewardForVideaAds; }
        }

        public double LastVideoRewardStarTimestamp
        {
            get { return _data.LastVideoRewardStarTimestamp; }
        }

        public bool IsVideoAdRequiredForRetry
        {
            // For example, with free_retries 3, once RetryUsed reaches 3 each further retry needs
            // a video.
            get { return _data.RetryUsed >= _definitions.General.free_retries; }
        }

        public bool IsRewardForVideaAdsFull
        {
            get { return _data.RewardForVideaAds >= _definitions.General.video_reward_max; }
        }

        public string Language
        {
            get { return _data.Language; }
        }

        public bool IsNewPlayer
        {
            // True until the first CommandLevelStart adds an entry.
            get { return _data.Levels.Count == 0; }
        }

        #endregion

        #region Commands

        public bool CommandLevelStart(int levelId)
        {
            // A locked or finished level is refused with nothing changed, so a refused start never
            // counts as a retry.
            if (!CanManualPlay(levelId))
            {
                return false;
            }

            // Repeating the last level counts a retry. Switching levels does not reset the count;
            // only CommandRetryVideoPlayed does.
            if (_data.LastLevelPlayed == levelId)
            {
                _data.RetryUsed++;
            }

            _data.LastLevelPlayed = levelId;

            if (FindLevel(levelId) == null)
            {
                // The entry starts at score 0, which makes the level appear in Levels and ends
                // IsNewPlayer.
                _data.Levels.Add(new LevelData() { Id = levelId });
            }

            return true;
        }

        public void CommandSetScoreIfGreater(int levelId, float score, List<LevelDataPoint> points)
        {
            var level = FindLevel(levelId);
            // A level never started is ignored. An equal score is not below the old one, so a tie
            // still stores the newer attempt's points.
            if (level == null || score < level.Score)
            {
                return;
            }

            // The total is measured before and after, so the event fires only when stars grew. A
            // better score within the same goal band raises nothing.
            var starsBefore = GetTotalStars();
            level.Score = score;
            // The caller's list object itself is kept, so later changes to that list show in the
            // saved data.
            level.Points = points;

            if (GetTotalStars() > starsBefore && OnStarsIncreased != null)
            {
                OnStarsIncreased();
            }
        }

        public void CommandAdRewardForVideo()
        {
            // At video_reward_max nothing changes and no event fires.
            if (IsRewardForVideaAdsFull)
            {
                return;
            }

            _data.RewardForVideaAds++;
            _data.LastVideoRewardStarTimestamp = ServerTime.GetTimestamp();

            if (OnStarsIncreased != null)
            {
                OnStarsIncreased();
            }
        }

        public void CommandLevelVideoPlayed(int levelId)
        {
            // Each level id is recorded at most once.
            if (!_data.VideoPlayedLevels.Contains(levelId))
            {
                _data.VideoPlayedLevels.Add(levelId);
            }
        }

        public void CommandRetryVideoPlayed()
        {
            _data.RetryUsed = 0;

            // Listeners learn that the retry count went back to zero.
            if (OnRetryVideoPlayedChanged != null)
            {
                OnRetryVideoPlayedChanged();
            }
        }

        public void CommandLanguage(string language)
        {
            _data.Language = language;

            if (OnLanguageChanged != null)
            {
                OnLanguageChanged();
            }
        }

        #endregion

        private LevelData FindLevel(int levelId)
        {
            return _data.Levels.Find(level => level.Id == levelId);
        }

        private ILevelModel CreateLevelModel(LevelData data)
        {
            // The definition may be null for an id no longer in the sheets; the LevelModel then
            // reports 0 stars.
            return new LevelModel(data, _definitions.Levels.GetById(data.Id), _data);
        }

        private bool IsFirstGoalCompleted(int levelId)
        {
            var level = GetLevel(levelId);
            return level != null && level.IsFirstGoalCompleted;
        }

        private bool IsFinished(int levelId)
        {
            var level = GetLevel(levelId);
            return level != null && level.IsFinished;
        }
    }
}

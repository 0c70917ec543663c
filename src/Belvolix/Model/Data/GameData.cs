/*
 * The saved progress of one game, written as JSON by MainModel.Serialize and read back by MainApp.
 * A fresh instance gets a new random Id and has music on.
 */
using System.Collections.Generic;

namespace Belvolix.Model.Data
{
    /// <summary>
    /// The saved progress; a new instance is a new game.
    /// </summary>
    [System.Serializable]
    public class GameData
    {
        public string Id = System.Guid.NewGuid().ToString();
        public double LastTimestamp;
        public bool OfflineCoinsConfirmed;
        public bool Music = true;
        public string Language;
        public List<LevelData> Levels = new List<LevelData>();
        public List<int> VideoPlayedLevels = new List<int>();
        /// <summary>
        /// Counts starts of the same level twice in a row. Only a played retry video sets it back
        /// to zero.
        /// </summary>
        public int RetryUsed;
        public int LastLevelPlayed;
        /// <summary>
        /// Stars earned from video ads. MainModel adds them to the stars from levels.
        /// </summary>
        public int RewardForVideaAds;
        public double LastVideoRewardStarTimestamp;
    }
}

/*
 * Declares a view of the game state: player id, timestamps, music and language settings, levels,
 * unlocked stages, and queries on stage and level locking, autoplay versus manual play, stars,
 * retries and video ads. Every member is a getter or a query method, so callers can read state but
 * not change it through this interface. IModel exposes an instance through GameModel, alongside
 * its command methods.
 */
using System.Collections.Generic;

namespace Belvolix.Model
{
    // READ-ONLY
    public interface IGameModel
    {
        public string Id { get; }
        public double LastTimestamp { get; }
        public bool OfflineCoinsConfirmed { get; }
        public bool Music { get; }

        public IEnumerable<ILevelModel> Levels { get; }
        /// <summary>
        /// These are stage ids, which are separate from the per-level check in IsLevelLocked.
        /// </summary>
        public IEnumerable<int> UnlockedStages { get; }

        public ILevelModel GetLevel(int levelId);
        public bool IsStageLocked(int stageId);
        public bool IsStageBuyable(int stageId);
        public bool IsLevelLocked(int levelId);
        public int GetUnfinishedLevel(int currentLevelId);
        public bool CanAutoplay(int levelId);
        public bool CanManualPlay(int levelId);
        public int GetTotalStars();
        public bool WasVideoPlayedForLevel(int levelId);

        public int RetryUsed { get; }
        public int LastLevelPlayed { get; }
        public int RewardForVideaAds { get; }
        public double LastVideoRewardStarTimestamp { get; }
        public bool IsVideoAdRequiredForRetry { get; }
        public bool IsRewardForVideaAdsFull { get; }
        public string Language { get; }
        public bool IsNewPlayer { get; }
    }
}

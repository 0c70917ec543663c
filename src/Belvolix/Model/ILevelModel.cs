/*
 * Declares a read-only view of one level: its id, score and score format, coin reward per second,
 * finished and goal flags, recorded data points, star count and whether its video ad was played.
 */
using System.Collections.Generic;
using Belvolix.Model.Data;

namespace Belvolix.Model
{

    // READ-ONLY
    public interface ILevelModel
    {
        public int Id { get; }
        public float Score { get; }
        public int ScoreFormat { get; }
        public double CoinsRewardPerSecond { get; }
        public bool IsFinished { get; }
        public bool IsFirstGoalCompleted { get; }
        public bool IsGoalCompleted(int goalOrder);

        public List<LevelDataPoint> Points { get; }
        public int GetStars();
        public bool VideoAdPlayed { get; }
    }
}

/*
 * Wraps one saved LevelData with its level definition and the whole GameData. Every value is read
 * live from them, so a score written into the LevelData shows here at once. Stars come from the
 * definition's goals. A level with no definition has 0 stars and 0 coins.
 */
using System;
using System.Collections.Generic;
using Belvolix.Model.Data;

namespace Belvolix.Model
{
    public class LevelModel : ILevelModel
    {
        private readonly LevelData _data;
        private readonly StructLevel _definition;
        private readonly GameData _gameData;

        public LevelModel(LevelData data, StructLevel definition, GameData gameData)
        {
            _data = data;
            _definition = definition;
            _gameData = gameData;
        }

        public int Id
        {
            get { return _data.Id; }
        }

        public float Score
        {
            get { return _data.Score; }
        }

        public int ScoreFormat
        {
            // The score as a whole percent, e.g. 0.456 gives 46.
            get { return (int)Math.Round(_data.Score * 100); }
        }

        public double CoinsRewardPerSecond
        {
            // The coin rate scales with stars; e.g. reward3 30 at 2 stars gives 20 per second.
            get { return _definition == null ? 0 : _definition.reward3 * GetStars() / 3.0; }
        }

        public bool IsFinished
        {
            get { return GetStars() >= 3; }
        }

        public bool IsFirstGoalCompleted
        {
            get { return GetStars() >= 1; }
        }

        public bool IsGoalCompleted(int goalOrder)
        {
            return GetStars() >= goalOrder;
        }

        public List<LevelDataPoint> Points
        {
            get { return _data.Points; }
        }

        public int GetStars()
        {
            return _definition == null ? 0 : _definition.GetGoalIndexForScore(_data.Score);
        }

        public bool VideoAdPlayed
        {
            get { return _gameData.VideoPlayedLevels.Contains(_data.Id); }
        }
    }
}

/*
 * Declares the game model's lifecycle and write side. Init takes GameData and Definitions,
 * Serialize returns a string, and the Command methods change state, while GameModel gives the read
 * view. The Action properties are settable, so listeners can hook into changes to the retry video,
 * star count and language.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using Belvolix.Model.Data;

namespace Belvolix.Model
{
    public interface IModel
    {
        public void Init(GameData gameData, Definitions definitions);
        public void Update();
        public string Serialize();

        public IGameModel GameModel { get; }
        public Action OnRetryVideoPlayedChanged { get; set; }
        public Action OnStarsIncreased { get; set; }
        public Action OnLanguageChanged { get; set; }

        // Commands
        public bool CommandLevelStart(int levelId);
        public void CommandSetScoreIfGreater(int levelId, float score, List<LevelDataPoint> points);
        public void CommandAdRewardForVideo();
        public void CommandLevelVideoPlayed(int levelId);
        public void CommandRetryVideoPlayed();
        public void CommandLanguage(string language);
    }
}

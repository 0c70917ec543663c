/*
 * Builds the model from the four definition sheets in Resources and a fresh or restored GameData.
 * It then drives the model through its Command methods to pin down stars, goals, stage and level
 * locks, retries, best-score keeping, events and serialization. LevelViewData is checked for the
 * order of its point walk and for contour parsing. Reach always starts a level before offering a
 * score, because a score for a level never started is dropped. The last test writes such a model's
 * save to a temporary folder and opens a Player.Session over it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belvolix.Model;
using Belvolix.Model.Data;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, checked on the model and LevelViewData as
// the program builds them; the skip point is checked in the running game.
public class RulesTests
{
    /// <summary>
    /// Loads each sheet from the Resources TextAsset of the same name into a new Definitions. Every
    /// call returns its own instance, so a test may overwrite sheets freely.
    /// </summary>
    private static Definitions LoadDefinitions()
    {
        var definitions = new Definitions();
        foreach (var name in new[] { Definitions.DEF_GENERAL, Definitions.DEF_LEVELS, Definitions.DEF_STAGES, Definitions.DEF_SHAPES })
        {
            definitions.LoadFromJSON(name, Resources.Load<TextAsset>(name).text);
        }

        return definitions;
    }

    /// <summary>
    /// A null argument gives a new player's empty GameData.
    /// </summary>
    private static MainModel NewModel(GameData data = null)
    {
        var model = new MainModel();
        model.Init(data ?? new GameData(), LoadDefinitions());
        return model;
    }

    /// <summary>
    /// Asserts that the start is allowed, then offers the score. Each offset x becomes the point
    /// (x, -x), so offsets 12 and 0 give (12,-12) and (0,0).
    /// </summary>
    private static void Reach(MainModel model, int levelId, float score, params int[] offsets)
    {
        Assert.True(model.CommandLevelStart(levelId));
        var points = offsets.Select(x => new LevelDataPoint() { x = x, y = -x }).ToList();
        model.CommandSetScoreIfGreater(levelId, score, points);
    }

    [Fact]
    public void StarsAndGoalsFollowTheBestScore()
    {
        var definition = LoadDefinitions().Levels.GetById(1);
        // 0.29 is below goal1, and each goal value maps to its own index, so a score exactly at a
        // goal counts for it.
        Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { 0.29f, definition.goal1, definition.goal2, definition.goal3 }.Select(definition.GetGoalIndexForScore));

        var model = NewModel();
        // 0.2 reaches no goal, so level 1 cannot be autoplayed yet.
        Reach(model, 1, 0.2f);
        Assert.False(model.GetLevel(1).IsFirstGoalCompleted);
        Assert.False(model.CanAutoplay(1));

        model.CommandSetScoreIfGreater(1, definition.goal2, new List<LevelDataPoint>());
        var level = model.GetLevel(1);
        Assert.Equal(2, level.GetStars());
        Assert.True(level.IsFirstGoalCompleted);
        Assert.True(level.IsGoalCompleted(2));
        Assert.False(level.IsGoalCompleted(3));
        Assert.False(level.IsFinished);
        // Two stars earn two thirds of reward3 per second, compared to 6 decimal places.
        Assert.Equal(definition.reward3 * 2 / 3.0, level.CoinsRewardPerSecond, 6);
        Assert.True(model.CanAutoplay(1));
        Assert.True(model.CanManualPlay(1));

        model.CommandSetScoreIfGreater(1, definition.goal3, new List<LevelDataPoint>());
        Assert.True(model.GetLevel(1).IsFinished);
        Assert.Equal(3, model.GetTotalStars());
    }

    [Fact]
    public void StagesOpenInOrderAndLevelsLockByStageOrStars()
    {
        // A new model opens stage 1 only; stage 2 can be bought, and stage 3 cannot yet.
        var model = NewModel();
        Assert.Equal(new[] { 1 }, model.UnlockedStages);
        Assert.False(model.IsStageLocked(1));
        Assert.True(model.IsStageLocked(2) && model.IsStageBuyable(2));
        Assert.True(model.IsStageLocked(3) && !model.IsStageBuyable(3));
        Assert.False(model.IsStageBuyable(1));
        Assert.False(model.IsLevelLocked(1));
        Assert.True(model.IsLevelLocked(2));

        // 6 stars reach level 4's unlock_price, but level 3 has no first goal: its stage stays locked.
        Reach(model, 1, 1f);
        Reach(model, 2, 1f);
        Assert.Equal(6, model.GetTotalStars());
        Assert.False(model.IsLevelLocked(3));
        Assert.True(model.IsStageLocked(2));
        Assert.True(model.IsLevelLocked(4));
        Assert.False(model.CanManualPlay(4));

        // Level 3's first goal opens stage 2, makes stage 3 buyable, and lets level 4's star price
        // count.
        Reach(model, 3, 0.3f);
        Assert.Equal(new[] { 1, 2 }, model.UnlockedStages);
        Assert.False(model.IsStageBuyable(2));
        Assert.True(model.IsStageLocked(3) && model.IsStageBuyable(3));
        Assert.False(model.IsLevelLocked(4));
        // Stage 2 is open, 7 stars are below level 5's unlock_price of 8.
        Assert.True(model.IsLevelLocked(5));
    }

    [Fact]
    public void LevelStartCountsRetriesUntilTheVideoIsRequired()
    {
        var model = NewModel();
        var freeRetries = LoadDefinitions().General.free_retries;

        // Locked level 2 is refused: no entry is made and LastLevelPlayed stays 0.
        Assert.False(model.CommandLevelStart(2));
        Assert.Equal(0, model.LastLevelPlayed);
        Assert.Null(model.GetLevel(2));

        Assert.Null(model.GetLevel(1));
        // The first start creates the level's entry and does not count as a retry.
        Assert.True(model.CommandLevelStart(1));
        Assert.NotNull(model.GetLevel(1));
        Assert.Equal(1, model.LastLevelPlayed);
        Assert.Equal(0, model.RetryUsed);

        // Each later start of the same level uses one free retry; after free_retries of them, the
        // next retry needs a video.
        for (var retry = 1; retry <= freeRetries; retry++)
        {
            Assert.False(model.IsVideoAdRequiredForRetry);
            Assert.True(model.CommandLevelStart(1));
            Assert.Equal(retry, model.RetryUsed);
        }

        Assert.True(model.IsVideoAdRequiredForRetry);

        var changed = 0;
        model.OnRetryVideoPlayedChanged += () => changed++;
        // The video resets the count to 0 and raises OnRetryVideoPlayedChanged once.
        model.CommandRetryVideoPlayed();
        Assert.Equal(1, changed);
        Assert.Equal(0, model.RetryUsed);
        Assert.False(model.IsVideoAdRequiredForRetry);

        // A finished level can't be played manually: refused, nothing counted.
        model.CommandSetScoreIfGreater(1, 1f, new List<LevelDataPoint>());
        Assert.False(model.CommandLevelStart(1));
        Assert.Equal(0, model.RetryUsed);
    }

    [Fact]
    public void BestScoreIsKeptWithItsPoints()
    {
        var model = NewModel();
        Reach(model, 1, 0.5f, 7, 0);

        // A lower score is ignored together with its points.
        model.CommandSetScoreIfGreater(1, 0.4f, new List<LevelDataPoint>() { new LevelDataPoint() { x = 1 } });
        Assert.Equal(0.5f, model.GetLevel(1).Score);
        Assert.Equal(new[] { 7, 0 }, model.GetLevel(1).Points.Select(p => p.x));

        // A higher score replaces both the score and the whole points list.
        model.CommandSetScoreIfGreater(1, 0.7f, new List<LevelDataPoint>() { new LevelDataPoint() { x = 3 } });
        Assert.Equal(0.7f, model.GetLevel(1).Score);
        Assert.Equal(new[] { 3 }, model.GetLevel(1).Points.Select(p => p.x));

        // A level never started has no entry to keep a score in.
        model.CommandSetScoreIfGreater(2, 0.9f, new List<LevelDataPoint>());
        Assert.Null(model.GetLevel(2));
    }

    [Fact]
    public void StarsIncreasedIsRaisedOnlyOnARiseOfTotalStars()
    {
        var model = NewModel();
        var raised = 0;
        model.OnStarsIncreased += () => raised++;

        // 0.1 earns no star, so nothing is raised. 0.35 earns the first star and raises once,
        // while 0.5 adds none.
        Reach(model, 1, 0.1f);
        Assert.Equal(0, raised);
        model.CommandSetScoreIfGreater(1, 0.35f, new List<LevelDataPoint>());
        Assert.Equal(1, raised);
        model.CommandSetScoreIfGreater(1, 0.5f, new List<LevelDataPoint>());
        Assert.Equal(1, raised);

        var max = LoadDefinitions().General.video_reward_max;
        // One reward more than video_reward_max: only max of them raise the event and add a star.
        for (var i = 0; i < max + 1; i++)
        {
            model.CommandAdRewardForVideo();
        }

        Assert.Equal(1 + max, raised);
        Assert.Equal(1 + max, model.GetTotalStars());
    }

    [Fact]
    public void SerializedProgressIsRestoredByInit()
    {
        var model = NewModel();
        Reach(model, 1, 0.6f, 12, 0);
        Reach(model, 2, 0.1f);
        // Starting level 2 again counts one retry.
        model.CommandLevelStart(2);
        model.CommandLevelVideoPlayed(1);
        model.CommandAdRewardForVideo();

        // Init must restore, from GameData parsed out of the serialized text, the id, the levels
        // in order, each score with its points, the star total, the last level, the retry count
        // and the video flag.
        var restored = NewModel(JsonUtility.FromJson<GameData>(model.Serialize()));
        Assert.Equal(model.Id, restored.Id);
        Assert.Equal(new[] { 1, 2 }, restored.Levels.Select(l => l.Id));
        Assert.Equal(0.6f, restored.GetLevel(1).Score);
        Assert.Equal(new[] { 12, 0 }, restored.GetLevel(1).Points.Select(p => p.x));
        Assert.Equal(new[] { -12, 0 }, restored.GetLevel(1).Points.Select(p => p.y));
        Assert.Equal(3, restored.GetTotalStars());
        Assert.Equal(2, restored.LastLevelPlayed);
        Assert.Equal(1, restored.RetryUsed);
        Assert.True(restored.WasVideoPlayedForLevel(1));
        Assert.False(restored.IsNewPlayer);
    }

    [Fact]
    public void PointWalkFollowsOrdersAndPassesSkipPoints()
    {
        // Level 3: five points, point 2 a skip point, point 0 the end point.
        var data = LevelViewData.CreateFromDefinition(3, LoadDefinitions());
        // p keeps the points in their original list order before the list is reversed.
        var p = data.LevelPoints.ToArray();
        // The walk goes by order, not by list position.
        data.LevelPoints.Reverse();

        Assert.Same(p[0], data.GetStartPoint());
        Assert.Same(p[1], data.GetNextPoint(p[0]));
        Assert.Same(p[2], data.GetNextPoint(p[1]));
        Assert.Null(data.GetNextPoint(p[4]));
        Assert.Same(p[1], data.GetPrevPoint(p[2]));
        Assert.Null(data.GetPrevPoint(p[0]));
        // From p[1], the next tappable point passes over skip point p[2] to p[3], and past the
        // last order there is none.
        Assert.Same(p[3], data.GetNextTappablePoint(p[1]));
        Assert.Same(p[1], data.GetNextTappablePoint(p[0]));
        Assert.Null(data.GetNextTappablePoint(p[4]));
        Assert.Same(p[0], data.GetEndPoint());
        // The sorted walk closes the shape by repeating the end point after the last order.
        Assert.Equal(new[] { p[0], p[1], p[2], p[3], p[4], p[0] }, data.GetSortedPoints());

        // With no point flagged as the end, the highest order ends the shape.
        p[0].endPoint = false;
        Assert.Same(p[4], data.GetEndPoint());
    }

    [Theory]
    [InlineData("cw", new[] { 0, 1, 2, 3, 0 })]
    [InlineData("ccw", new[] { 0, 3, 2, 1, 0 })]
    public void ContourOrdersFollowTheSteer(string steer, int[] walk)
    {
        var data = ScriptableObject.CreateInstance<LevelViewData>();
        // Steer sets the walk's direction: cw follows list order, and ccw walks the other points
        // backwards from the start. Points with equal coordinates still get distinct orders.
        data.Steer = steer;
        // Points 1 and 3 share their coordinates.
        data.ParseContourDataJSON("{\"Version\":1,\"Offset\":{\"x\":0,\"y\":0},\"StartPoint\":0,\"EndPoint\":0,"
            + "\"Points\":[{\"x\":100,\"y\":100},{\"x\":500,\"y\":100},{\"x\":500,\"y\":500},{\"x\":500,\"y\":100}],\"SkipPoints\":[]}");
        var points = data.LevelPoints.ToList();

        Assert.Equal(4, points.Select(point => point.order).Distinct().Count());
        Assert.Equal(walk, data.GetSortedPoints().Select(point => points.IndexOf(point)));
    }

    [Theory]
    [InlineData("")]
    [InlineData("[]")]
    public void EmptyDefinitionsAnswerKeepsTheSheets(string answer)
    {
        // An empty or "[]" answer leaves every loaded sheet in place, the same General object
        // included, with the counts loaded from Resources.
        var definitions = LoadDefinitions();
        var general = definitions.General;

        foreach (var name in new[] { Definitions.DEF_GENERAL, Definitions.DEF_LEVELS, Definitions.DEF_STAGES, Definitions.DEF_SHAPES })
        {
            definitions.LoadFromJSON(name, answer);
        }

        Assert.Same(general, definitions.General);
        Assert.Equal(6, definitions.Levels.Count());
        Assert.Equal(3, definitions.Stages.Count());
        Assert.Equal(6, definitions.Shapes.Count());
    }

    [Fact]
    public void GoodDefinitionsAnswerReplacesTheSheets()
    {
        var definitions = LoadDefinitions();

        // A non-empty answer replaces a whole sheet, so the stages become just id 7.
        definitions.LoadFromJSON(Definitions.DEF_GENERAL, "[{\"free_retries\": 9}]");
        definitions.LoadFromJSON(Definitions.DEF_STAGES, "[{\"id\": 7, \"price\": 0}]");

        Assert.Equal(9, definitions.General.free_retries);
        Assert.Equal(new[] { 7 }, definitions.Stages.Select(stage => stage.id));
    }

    [Fact]
    public void SkipPointPassesByItselfInAPlayedLevel()
    {
        var folder = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);

        try
        {
            // A save with levels 1 and 2 finished: 6 stars open level 3, whose point 2 is a skip point.
            var progress = NewModel();
            Reach(progress, 1, 1f);
            Reach(progress, 2, 1f);
            File.WriteAllText(Path.Combine(folder, "save_v1.dat"), progress.Serialize());

            // The Session loads that save, and the empty reply shows that level 3 was entered
            // without complaint.
            var session = new Player.Session(folder);
            Assert.Equal("", session.Execute("level 3"));
            session.Execute("wait 2");
            var controller = Assert.IsAssignableFrom<LevelControllerManual>(MainApp.ViewModel.LevelBehaviour.GetController());
            Assert.Equal(3, MainApp.ViewModel.LevelId);

            // Start, then a miss at once: the dot heads for the skip point from where it is.
            session.Execute("tap");
            session.Execute("tap");
            var progressData = controller.LevelProgressData;
            // The miss records a single non-zero offset.
            Assert.Single(progressData.UserPointsDiff);
            Assert.NotEqual(Vector2.zero, progressData.UserPointsDiff[0]);

            // Up to 600 frames for the dot to pass the skip point on its own. That adds a zero
            // offset with no tap, so the miss stays the only tap counted and the run keeps
            // playing.
            for (var frame = 0; frame < 600 && progressData.UserPointsDiff.Count < 2; frame++)
            {
                Engine.Step();
            }

            Assert.Equal(2, progressData.UserPointsDiff.Count);
            Assert.Equal(Vector2.zero, progressData.UserPointsDiff[1]);
            Assert.Equal(1, progressData.MissTaps);
            Assert.Equal(0, progressData.HitTaps);
            Assert.Equal(LevelControllerManual.LevelStateEnum.Playing, controller.LevelState);
        }
        finally
        {
            // Removes the folder and its save whether the test passes or fails.
            Directory.Delete(folder, true);
        }
    }
}

/*
 * Plays the whole game end to end through Play and Player.Session, as a person would. Each test
 * starts the game over a fresh temporary save folder, sometimes seeded with a JSON save, then
 * types commands such as "level 2", "tap", "wait 0.1" and "retry". It checks the text that Screen
 * returns and the model reached through MainApp. Hit lets engine frames run until the dot is near
 * the point it heads for and only then taps, so hits are repeatable, while a bare "tap" lands
 * wherever the dot happens to be. The game state read through MainApp and ExternalServices is
 * static, which is why the assembly attribute below runs these tests one at a time.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using State = LevelControllerManual.LevelStateEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job: the game started as the Player starts it, driven by the commands a person types.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Read from MainApp on every access and never cached, so after a new Session is opened the
    /// next read goes through MainApp again.
    /// </summary>
    private static Belvolix.Model.IGameModel Game
    {
        get { return MainApp.Model.GameModel; }
    }

    [Fact]
    public void ListShowsStagesAndLevelsByProgress()
    {
        var session = Play.Start(Play.Level1Done);
        // Before any frame has run, level 2 shows no video-ad icon; it appears only after the wait
        // below.
        Assert.DoesNotContain("VideoAdIcon", session.Screen());

        session.Execute("wait 0.1");
        var screen = session.Screen();

        // Level 1 saved at score 1 gives three stars. So level 2 is open and unplayed, level 3
        // still needs 4 stars, stage 2 can be bought for coins, and stage 3 stays locked.
        Assert.Contains("TotalStars \"3\"", screen);
        Assert.Contains("Level 1(Reward \"3 / s\", Progress \"100%\", StarFull x3, Finished, Line x", screen);
        Assert.Contains("Level 2(Reward \"0 / s\", Progress \"0%\", StarEmpty x3, PlayButton[button](PlayIconBig), Question, VideoAdIcon)", screen);
        Assert.Contains("Level 3(Reward \"9\", StarEmpty x3, Lock(LockBig, LockStar, LockPrice \"4\"))", screen);
        Assert.Contains("Stage 2(Buyable(CoinsPrice \"500\"))", screen);
        Assert.Contains("Stage 3(Locked)", screen);
    }

    [Fact]
    public void LockedLevelRefusesAndFirstEntryShowsInterstitial()
    {
        var session = Play.Start();
        session.Execute("wait 0.1");

        // With 0 stars, level 2 is refused: the star total and the lock price turn red and no
        // level is entered, so LevelId stays 0.
        session.Execute("level 2");
        session.Execute("wait 0.2");
        var screen = session.Screen();
        Assert.Contains("TotalStars \"0\" red", screen);
        Assert.Contains("Lock(LockBig, LockStar red, LockPrice \"2\" red)", screen);
        Assert.Equal(0, MainApp.ViewModel.LevelId);

        // A new player's first entry of level 1 first shows an interstitial. LevelId is still 0
        // right after the command, and once frames have run the video is recorded for level 1 and
        // the level is Ready.
        session.Execute("level 1");
        Assert.Equal(0, MainApp.ViewModel.LevelId);
        session.Execute("wait 0.1");

        Assert.True(Game.WasVideoPlayedForLevel(1));
        Assert.Contains("level 1: Ready", session.Screen());
    }

    [Fact]
    public void RunWithHitAndMissSavesScoreWithPoints()
    {
        var session = Play.Start(Play.Level1Done);
        session.Execute("level 2");
        session.Execute("wait 0.1");
        // The first tap starts the run and Hit taps with the dot on its target. One of level 2's
        // three points is reached, so the saved score is 1/3 at once.
        session.Execute("tap");
        session.Hit();
        Assert.Equal(1 / 3f, Game.GetLevel(2).Score);

        // This tap comes with the dot away from its target, so it shows MISS. The six-second wait
        // lets the run end and the result screen open.
        session.Execute("tap");
        Assert.Contains("MissText \"MISS\"", session.Screen());
        session.Execute("wait 6");

        var level = Game.GetLevel(2);
        Assert.Equal(1 / 3f, level.Score);
        // Points holds one offset per level point: the hit point has a zero offset and the other
        // two do not.
        Assert.Equal(new[] { true, false, false }, level.Points.Select(p => p.x == 0 && p.y == 0));
        var screen = session.Screen();
        // 33% and one full star match the kept score of 1/3, and the list entry for level 2 now
        // offers Replay.
        Assert.Contains("Score bar 33%", screen);
        Assert.Contains("StarSlot1(StarFull)", screen);
        Assert.Contains("HomeButton[button]", screen);
        Assert.Contains("CloseButton[button]", screen);
        Assert.Contains("RetryButton[button]", screen);
        Assert.Contains("level 2: Replay", screen);
    }

    [Fact]
    public void TutorialMissIsNotCounted()
    {
        var session = Play.Start();
        session.Execute("level 1");
        session.Execute("wait 0.1");
        session.Execute("tap");
        // The second tap misses, but in the tutorial it only brings up the wait prompt.
        session.Execute("tap");
        Assert.Contains("TutorialWait \"Wait for it...\"", session.Screen());

        // ToTarget stops once the dot is near its target. One more step lets the tutorial switch
        // to its tap-now prompt, with the hand drawn at point 1, (790,760).
        Play.ToTarget(Engine.Step);
        Engine.Step();
        var screen = session.Screen();
        Assert.Contains("TutorialTapNow \"TAP NOW!\"", screen);
        Assert.Contains("TutorialHand (790,760)", screen);
        Assert.Contains("point 1 (790,760)", screen);

        session.Execute("tap");
        session.Hit();
        session.Execute("wait 1");

        // The tutorial miss is not counted, so level 1 ends with a full score of 1.
        Assert.Equal(1f, Game.GetLevel(1).Score);
    }

    [Fact]
    public void RunBelowGoalRollsBackThenRetryAndAdForRetry()
    {
        // The save already has two retries used, and level 2 was the last level played.
        var session = Play.Start("{\"Levels\":[" + Play.L1 + "],\"RetryUsed\":2,\"LastLevelPlayed\":2}");
        session.Execute("level 2");
        session.Execute("wait 0.1");
        // The start and three misses keep the run below level 2's first goal.
        for (var i = 0; i < 4; i++)
        {
            session.Execute("tap");
        }
        session.Execute("wait 2");

        var screen = session.Screen();
        // A run below the first goal is rolled back: no score is saved and level 2 is Ready again.
        Assert.Equal(0f, Game.GetLevel(2).Score);
        Assert.Contains("level 2: Ready, 0 segments", screen);
        Assert.Contains("RetryButton[button]", screen);

        // After retry the level shows one segment and the retry button is gone.
        session.Execute("retry");
        screen = session.Screen();
        Assert.Contains("level 2: Ready, 1 segments", screen);
        Assert.DoesNotContain("RetryButton", screen);

        // This tap does not start the run: the state stays Ready until the wait has passed. After
        // that, RetryUsed is back at 0 and only the next tap starts playing.
        session.Execute("tap");
        Assert.Equal(State.Ready, Play.Manual.LevelState);
        session.Execute("wait 0.1");
        Assert.Equal(0, Game.RetryUsed);

        session.Execute("tap");
        Assert.Equal(State.Playing, Play.Manual.LevelState);
    }

    [Fact]
    public void ReplayLoopsWithCoinsAndTapStartsCleanAttempt()
    {
        var session = Play.Start("{\"Levels\":[" + Play.L1 + ",{\"Id\":2,\"Score\":0.67,\"Points\":[{\"x\":0,\"y\":0},{\"x\":40,\"y\":-30},{\"x\":0,\"y\":0}]}]}");
        session.Execute("level 2");
        session.Execute("wait 10.2");
        Assert.Contains("CoinsText \"+40\"", session.Screen());
        session.Execute("wait 6");

        // A tap during the automatic replay starts a clean manual attempt. No offsets are recorded
        // yet, there is a single player shape, point 1 shows no star, and the saved 0.67 is left
        // as it is.
        session.Execute("tap");

        Assert.Equal(State.Playing, Play.Manual.LevelState);
        Assert.Empty(Play.Manual.LevelProgressData.UserPointsDiff);
        Assert.Single(Play.Level.PlayerShapes);
        Assert.DoesNotContain("point 1 (790,1210) star", session.Screen());
        Assert.Equal(0.67f, Game.GetLevel(2).Score);

        // A level with a score but an empty Points list must still replay on the auto controller
        // without logging an exception.
        session = Play.Start("{\"Levels\":[" + Play.L1 + ",{\"Id\":2,\"Score\":0.67,\"Points\":[]}]}");
        var exceptions = 0;
        // Counts only messages logged with type Exception while level 2 opens.
        Application.logMessageReceived += (message, stackTrace, type) => exceptions += type == LogType.Exception ? 1 : 0;
        session.Execute("level 2");
        session.Execute("wait 1");
        Assert.Equal(0, exceptions);
        Assert.IsType<LevelControllerAuto>(Play.Level.GetController());
    }

    [Fact]
    public void ResetEndsRunAndSlideForcesRollback()
    {
        var session = Play.Start(Play.Level1Done);
        session.Execute("level 2");
        session.Execute("wait 0.1");
        session.Execute("tap");
        session.Hit();
        // reset ends the manual run at once and hands the level back to the auto controller.
        session.Execute("reset");
        Assert.IsType<LevelControllerAuto>(Play.Level.GetController());

        session.Execute("wait 1");
        session.Execute("tap");
        session.Hit();
        // A slide to 0.5 leaves the run playing, while 0.95 forces a roll-back. Afterwards the
        // auto controller is back and the saved score is still 1/3.
        session.Execute("slide 0.5");
        Assert.Equal(State.Playing, Play.Manual.LevelState);
        session.Execute("slide 0.95");
        Assert.Equal(State.RollingBack, Play.Manual?.LevelState);
        session.Execute("wait 1");

        Assert.IsType<LevelControllerAuto>(Play.Level.GetController());
        Assert.Equal(1 / 3f, Game.GetLevel(2).Score);
    }

    [Fact]
    public void HomeShowsPendingUnlockThenAnimatesIt()
    {
        var session = Play.Start(Play.Level1Done);
        session.Execute("level 2");
        session.Execute("wait 0.1");
        session.Execute("tap");
        // Three hits reach all of level 2's points, giving "AWESOME!" and a notify badge on the
        // home button for an unlock not yet shown.
        session.Hit();
        session.Hit();
        session.Hit();
        session.Execute("wait 1");
        var screen = session.Screen();
        Assert.Contains("TextAwesome \"AWESOME!\"", screen);
        Assert.Contains("HomeButton[button](NotifyIcon)", screen);

        // At home, level 3 is first drawn still locked at price 4. The pending unlock then plays
        // over the next two seconds, after which the queue is empty, the lock is gone and the
        // total reads 6 stars.
        session.Execute("home");
        session.Execute("wait 0.1");
        Assert.Contains("LockPrice \"4\"", session.Screen());
        session.Execute("wait 2");

        Assert.Empty(MainApp.ViewModel.PendingVisualLevelUnlocks);
        Assert.DoesNotContain("LockPrice \"4\"", session.Screen());
        Assert.Contains("TotalStars \"6\"", session.Screen());
    }

    [Fact]
    public void ProgressRestoredAfterQuit()
    {
        var session = Play.Start();
        // Kept so that a new Session can be opened over the same save after quit.
        var folder = Application.persistentDataPath;
        session.Execute("level 1");
        session.Execute("wait 0.1");
        session.Execute("tap");
        session.Hit();
        var id = Game.Id;
        // After quit, a new Session over the same folder must restore the same player id and level
        // 1 at 0.5, one hit of its two points.
        session.Execute("quit");

        session = new Player.Session(folder);

        Assert.Equal(id, Game.Id);
        Assert.Equal(0.5f, Game.GetLevel(1).Score);
        Assert.Contains("Level 1(Reward \"1 / s\", Progress \"50%\"", session.Screen());
    }

    [Fact]
    public void DebugPanelResetDeletesSave()
    {
        var session = Play.Start(Play.Level1Done);
        var save = Path.Combine(Application.persistentDataPath, "save_v1.dat");
        // Without the debug panel open, the reset command is refused with this message.
        Assert.Equal("the debug reset button is not on screen", session.Execute("debug reset"));

        session.Execute("debug");
        session.Execute("debug console");
        Assert.Contains("OnScreenConsole", session.Screen());
        // reset deletes save_v1.dat and rebuilds the list at once. Level 1 has no entry, stars are
        // 0 and level 2 costs 2 again; Single checks that the rebuild left exactly one Stage 2
        // line.
        session.Execute("debug reset");
        var screen = session.Screen();

        Assert.False(File.Exists(save));
        Assert.Null(Game.GetLevel(1));
        Assert.Contains("TotalStars \"0\"", screen);
        Assert.Contains("LockPrice \"2\"", screen);
        Assert.Single(screen.Split('\n'), line => line.Contains("Stage 2"));
    }

    [Fact]
    public void AdsLoadShowRewardAndBanner()
    {
        var session = Play.Start();
        var ads = ExternalServices.AdMob;
        session.Execute("wait 0.1");
        // Both ads are loaded once the first frames have run.
        Assert.True(ads.RewardedAdController.IsLoaded);
        Assert.True(ads.InterstitialAdController.IsLoaded);

        var ended = false;
        // The end callback runs only when frames advance, not inside Show, and the interstitial is
        // loaded again afterwards.
        ads.InterstitialAdController.Show("test", () => ended = true);
        Assert.False(ended);
        session.Execute("wait 0.1");
        Assert.True(ended);
        Assert.True(ads.InterstitialAdController.IsLoaded);

        // An empty reply means the command was accepted; the reward then adds one star.
        Assert.Equal("", session.Execute("ad reward"));
        session.Execute("wait 0.2");
        Assert.Equal(1, Game.RewardForVideaAds);
        Assert.Contains("TotalStars \"1\"", session.Screen());

        session.Execute("ad banner show");
        session.Execute("wait 0.1");
        Assert.Contains("banner ad", session.Screen());
        session.Execute("ad banner hide");
        Assert.DoesNotContain("banner ad", session.Screen());
    }

    [Fact]
    public async Task ExceptionPostedToApplogs()
    {
        var session = Play.Start();
        // A local HttpListener on the configured applogs endpoint stands in for the log service,
        // and GetContextAsync completes when the game posts to it.
        using var listener = new HttpListener();
        listener.Prefixes.Add(MainApp.GameSettingsData.ExternalServicesData.ApplogsSettings.UrlEndpoint + "/");
        listener.Start();
        var request = listener.GetContextAsync();

        session.Execute("debug");
        session.Execute("debug contour");
        // Up to 500 frames, 10 ms apart, give the post roughly five seconds to arrive.
        for (var frame = 0; frame < 500 && !request.IsCompleted; frame++)
        {
            Engine.Step();
            Thread.Sleep(10);
        }

        Assert.True(request.IsCompleted);
        var context = await request;
        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
        context.Response.Close();
        // The body is form-encoded, and its LOG field holds JSON with the error code, the message
        // and the player id.
        var log = JObject.Parse(HttpUtility.ParseQueryString(body)["LOG"]);
        Assert.Equal("error", (string)log["code"]);
        Assert.Contains("Debug exception", (string)log["info"]);
        Assert.Equal(Game.Id, (string)log["playerId"]);
    }

    [Fact]
    public void ContourRoundTripAndEditorPlayTest()
    {
        var session = Play.Start();
        // Level 3's contour JSON must come back unchanged after a parse and a serialize.
        var json = MainApp.Definitions.Shapes.GetByLevel(3).contour_points;
        var data = ScriptableObject.CreateInstance<LevelViewData>();
        data.ParseContourDataJSON(json);
        Assert.Equal(json, data.GetContourDataJSON());

        // A moved point 1 and point 4 as the new end point survive a second round trip, and point
        // 2 keeps its skip flag.
        data.GetPoint(1).position = new Vector2Int(300, 800);
        data.SetEndPoint(4);
        var copy = ScriptableObject.CreateInstance<LevelViewData>();
        copy.ParseContourDataJSON(data.GetContourDataJSON());
        Assert.Equal(new Vector2Int(300, 800), copy.GetPoint(1).position);
        Assert.Equal(4, copy.GetEndPoint().order);
        Assert.True(copy.GetPoint(2).skipPoint);

        session.Execute("level 1");
        session.Execute("wait 0.1");
        // The editor controller is disabled so that it updates only through the EditorUpdate calls
        // made here alongside each engine step.
        var editor = Play.Level.AddController<LevelControllerManualEditor>();
        editor.enabled = false;
        editor.Tap();
        // Each pass runs to the next target and taps there, until the run leaves Playing. The 60
        // frames after that let it settle back to Ready with a full score.
        while (editor.LevelState == State.Playing)
        {
            Play.ToTarget(() =>
            {
                editor.EditorUpdate();
                Engine.Step();
            });
            editor.Tap();
        }
        for (var frame = 0; frame < 60; frame++)
        {
            editor.EditorUpdate();
            Engine.Step();
        }

        Assert.Equal(State.Ready, editor.LevelState);
        Assert.Equal(1f, editor.LevelProgressData.Score);
    }
}

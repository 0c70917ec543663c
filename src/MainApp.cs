/*
 * Awake builds the shared state in a fixed order: platform, game settings, the four sheets, the
 * model over the saved game, then the view model. Update stamps the model's time each frame. The
 * save is written as JSON to one file in the persistent data folder when the app pauses or quits.
 * Restart can reload that file into the same model. Ads and music are reached through static and
 * instance helpers that other scripts call.
 */
using System.IO;
using Belvolix.Model;
using Belvolix.Model.Data;
using UnityEngine;

/// <summary>
/// Scene entry point: Awake builds the settings, definitions, model and view model that every
/// other script reads from its Start.
/// </summary>
public class MainApp : MonoBehaviour
{
    public enum PLATFORM
    {
        ANDROID,
        IOS,
        OTHER
    }

    public LevelBehaviour LevelBehaviour;
    public UIManager UI;

    public static MainApp Instance { get; private set; }
    public static PLATFORM Platform { get; private set; }
    public static GameSettingsData GameSettingsData { get; private set; }
    public static Definitions Definitions { get; private set; }
    public static IModel Model { get; private set; }
    public static Belvolix.MakeShapes.ViewModel.ViewModel ViewModel { get; private set; }

    private static string SavePath
    {
        get
        {
            return Application.persistentDataPath + "/save_v1.dat";
        }
    }

    void Awake()
    {
        Instance = this;

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                Platform = PLATFORM.ANDROID;
                break;
            case RuntimePlatform.IPhonePlayer:
                Platform = PLATFORM.IOS;
                break;
            default:
                Platform = PLATFORM.OTHER;
                break;
        }

        GameSettingsData = JsonUtility.FromJson<GameSettingsData>(Resources.Load<TextAsset>("GameSettings").text);

        Definitions = new Definitions();

        foreach (var name in new[] { Definitions.DEF_GENERAL, Definitions.DEF_LEVELS, Definitions.DEF_STAGES, Definitions.DEF_SHAPES })
        {
            // Resources.Load gives null for a missing asset, so a missing sheet throws on .text
            // and stops Awake before the model exists.
            Definitions.LoadFromJSON(name, Resources.Load<TextAsset>(name).text);
        }

        Model = new MainModel();
        Model.Init(LoadGameData(), Definitions);

        // The view model's constructor reads the model and definitions to record locked levels and
        // subscribes to OnStarsIncreased, so it must come after Model.Init.
        ViewModel = new Belvolix.MakeShapes.ViewModel.ViewModel(LevelBehaviour, UI);
    }

    void Start()
    {
        // Start runs after every Awake, so the view model exists by now. ShowMain also closes any
        // level.
        ViewModel.UI.ShowMain();
    }

    void Update()
    {
        Model.Update();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Only the move into the background saves; resuming writes nothing.
            Save();
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    private static GameData LoadGameData()
    {
        if (File.Exists(SavePath))
        {
            return JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));
        }

        // With no save file a fresh GameData starts a new game with a new Id.
        return new GameData();
    }

    private static void Save()
    {
        File.WriteAllText(SavePath, Model.Serialize());
    }

    /// <summary>
    /// Re-inits the same model object, so the view's subscriptions to its actions stay.
    /// </summary>
    public static void Restart(bool save)
    {
        if (save)
        {
            Save();
        }

        // With save false, progress since the last save is dropped and the file is read again;
        // with no file at all, the game starts over.
        Model.Init(LoadGameData(), Definitions);

        // ShowMain closes the level, and CloseLevel reads the locks again from the new data.
        ViewModel.UI.ShowMain();
    }

    public static void PlayMusic()
    {
        // Pausing the AudioListener stops all audio that listens to it, not music alone.
        AudioListener.pause = false;
    }

    public static void StopMusic()
    {
        AudioListener.pause = true;
    }

    public bool IsVideoLoaded()
    {
        return ExternalServices.AdMob.IsAnyVideoLoaded;
    }

    public void PlayInterstitialVideo(string placement, OnRewardedVideoFinished callback)
    {
        ExternalServices.AdMob.InterstitialAdController.Show(placement, () =>
        {
            // The callback gets Finished whenever the interstitial controller reports completion;
            // a null callback is skipped.
            callback?.Invoke(VideoAdStatus.Finished);
        });
    }
}

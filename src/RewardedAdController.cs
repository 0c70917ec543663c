/*
 * Connects the game to one RewardedAdInstance. Init creates it, subscribes to its loaded, rewarded
 * and failed events, and starts the first load. Show stores a success and a failure callback,
 * shows the loading UI, then either fails at once or lets the instance play the ad. OnRewarded or
 * OnFailed later hides the UI, restores iOS music, runs the matching callback once and discards
 * the other.
 */
using System;
using Newtonsoft.Json.Linq;
using Application = UnityEngine.Application;

internal class RewardedAdController : IRewardedAdController
{
    private System.Action _OnVideoLoadedChanged;
    public System.Action OnVideoLoadedChanged
    {
        get
        {
            return _OnVideoLoadedChanged;
        }
        set
        {
          _OnVideoLoadedChanged = value;
        }
    }

    private AdMobSettings Settings;
    private Action OnVideoRewarded;
    private Action OnVideoFailed;
    private RewardedAdInstance AdInstance;

    private bool Initialized = false;
    private bool IsMusic;

    private bool _VideoLoaded = false;

    /// <summary>
    /// In the editor the flag always reads true and the setter stores true. Every assignment,
    /// changed or not, invokes OnVideoLoadedChanged.
    /// </summary>
    private bool VideoLoaded 
    {
        get
        {
            return UnityEngine.Application.isEditor || _VideoLoaded;
        }

        set
        {
            if (UnityEngine.Application.isEditor)
            {
                _VideoLoaded = true;
            }
            else
            {
                _VideoLoaded = value;
            }

            OnVideoLoadedChanged?.Invoke();
        }
    }

    public bool IsLoaded { get { return VideoLoaded; } }
    /// <summary>
    /// Reads AdInstance directly, so Init must have run first.
    /// </summary>
    public bool IsLoading { get { return AdInstance.AdState == AdState.LOADING; } }

    public void Init(AdMobSettings settings)
    {
        Settings = settings;

        AdInstance = new RewardedAdInstance();
        AdInstance.OnLoaded += OnLoaded;
        AdInstance.OnRewarded += OnRewarded;
        AdInstance.OnFailed += OnFailed;
        AdInstance.Load();

        Initialized = true;
    }

    private void OnLoaded()
    {
        VideoLoaded = true;
    }

    private void OnRewarded()
    {
        MainApp.ViewModel.UI.ShowLoading(false);

        if (Settings.Verbose)
        {
            ExternalServices.Applogs.Log("RewardedAdController.OnRewarded (1)","");
            UnityEngine.Debug.LogWarning("RewardedAdController.OnRewarded");
        }

        if (MainApp.Platform == MainApp.PLATFORM.IOS
            && MainApp.Model.GameModel.Music)
        {
            MainApp.PlayMusic();
        }

        if (Settings.Verbose)
        {
            ExternalServices.Applogs.Log("RewardedAdController.OnRewarded (2)", "");
            UnityEngine.Debug.LogWarning("RewardedAdController.OnRewarded");
        }

        if (OnVideoRewarded != null)
        {
            if (Settings.Verbose)
            {
                ExternalServices.Applogs.Log("RewardedAdController.OnRewarded (3)", "");
                UnityEngine.Debug.LogWarning("RewardedAdController.OnRewarded");
            }

            OnVideoRewarded.Invoke();
            OnVideoRewarded = null;
        }

        if (Settings.Verbose)
        {
            ExternalServices.Applogs.Log("RewardedAdController.OnRewarded (4)", "");
            UnityEngine.Debug.LogWarning("RewardedAdController.OnRewarded");
        }

        // Drops the failure callback so a later OnFailed cannot also fire for this showing.
        OnVideoFailed = null;
        VideoLoaded = false;
    }

    /// <summary>
    /// This also runs when a load fails with no showing in progress. In that case it only hides the
    /// loading UI, may restart music and clears the loaded flag.
    /// </summary>
    private void OnFailed()
    {
        if (MainApp.Platform == MainApp.PLATFORM.IOS
            && MainApp.Model.GameModel.Music)
        {
            MainApp.PlayMusic();
        }

        //Log
        if (Settings.Verbose)
        {
            ExternalServices.Applogs.Log("RewardedAdController.OnFailed", "");
            
            UnityEngine.Debug.LogWarning("AdMobService.OnFailed");
        }

        MainApp.ViewModel.UI.ShowLoading(false);

        if (OnVideoFailed != null)
        {
            OnVideoFailed.Invoke();
            OnVideoFailed = null;
        }

        OnVideoRewarded = null;
        VideoLoaded = false;
    }

    public void Show(string dwhName, Action onVideoRewarded, Action onVideoFailed)
    {
        OnVideoRewarded = onVideoRewarded;
        OnVideoFailed = onVideoFailed;

        //Show loading
        MainApp.ViewModel.UI.ShowLoading(true);

        if (UnityEngine.Application.isEditor)
        {
            // In the editor the reward is granted immediately, with no ad.
            OnRewarded();
        }
        else
        {
            // Fails synchronously when Init has not run or no ad is ready. The stored failure
            // callback then runs before Show returns.
            if (!Initialized || !VideoLoaded)
            {
                OnFailed();
            }
            else
            {
                //If it's music stop play
                if (MainApp.Platform == MainApp.PLATFORM.IOS)
                {
                    MainApp.StopMusic();
                }

                AdInstance.Show(dwhName);
            }
        }

        // Clears the loaded flag after every attempt. After a real showing it stays false until
        // the instance reloads and raises OnLoaded again.
        VideoLoaded = false;
    }

    public void Update()
    {
        AdInstance?.Update();
    }
}

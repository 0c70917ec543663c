/*
 * Drives the SDK's shared rewarded video object through the states NONE, LOADING, LOADED and
 * SHOWING. Load requests an ad only from NONE, the loaded event moves to LOADED, and Show moves
 * from LOADED to SHOWING and plays the ad. The rewarded event only sets a flag, and the close
 * event turns that flag into OnRewarded or OnFailed. After a close or a failed load the state
 * returns to NONE with a retry time, and Update reloads once the server timestamp reaches it.
 */
using System;
using GoogleMobileAds.Api;
using Newtonsoft.Json.Linq;
using UnityEngine;


internal class RewardedAdInstance
{
    public Action OnLoaded;
    public Action OnRewarded;
    public Action OnFailed;

    public RewardBasedVideoAd VideoAd;

    private string PlacementId;

    public AdState AdState;

    private bool IsRewarded = false;

    private double NextRetry = 0;

    public RewardedAdInstance()
    {
        AdState = AdState.NONE;

        if (MainApp.GameSettingsData.ExternalServicesData.AdMobSettings.TestMode)
        {
            if (MainApp.Platform == MainApp.PLATFORM.ANDROID)
            {
                PlacementId = "ca-app-pub-3940256099942544/5224354917";
            }
            else if (MainApp.Platform == MainApp.PLATFORM.IOS)
            {
                PlacementId = "ca-app-pub-3940256099942544/1712485313";
            }
        }
        else
        {
            var gameSettingsData = MainApp.GameSettingsData;

            PlacementId = gameSettingsData.ExternalServicesData.AdMobSettings.Placements.Rewarded;
        }

        // VideoAd is the SDK's single instance, so every RewardedAdInstance adds its own handlers
        // to the same object.
        VideoAd = RewardBasedVideoAd.Instance;

        VideoAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
        VideoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        VideoAd.OnAdOpening += HandleRewardBasedVideoOpened;
        VideoAd.OnAdStarted += HandleRewardBasedVideoStarted;
        VideoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
        VideoAd.OnAdClosed += HandleRewardBasedVideoClosed;
        VideoAd.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    public void Load()
    {
        // Calls made while an ad is loading, loaded or showing are ignored.
        if (AdState == AdState.NONE)
        {
            AdState = AdState.LOADING;

            var builder = new AdRequest.Builder();
            AdMobService.SetTestDevices(builder);

            VideoAd.LoadAd(builder.Build(), PlacementId);
        }
    }

    public void Show(string placementId)
    {
        if (AdState == AdState.LOADED)
        {
            AdState = AdState.SHOWING;

            Log("RewardedVideo.Show");

            // Reset for each showing so a reward from an earlier video cannot count for this one.
            IsRewarded = false;

            DWHEvent("request");

            VideoAd.Show();
        }
        else
        {
            // Anything other than a loaded ad fails at once through OnFailed, and the state is
            // left unchanged.
            OnFailed?.Invoke();
        }
    }

    public void Update()
    {

        // Zero means nothing is scheduled. A retry starts only from NONE, so a load already begun
        // elsewhere is not started twice.
        if (NextRetry > 0 && AdState == AdState.NONE && ServerTime.GetTimestamp() >= NextRetry)
        {
            NextRetry = 0;
            AdState = AdState.NONE;

            Load();
        }

    }

    private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Log("RewardedVideo.VideoLoaded");

        AdState = AdState.LOADED;

        OnLoaded?.Invoke();
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Log("RewardedVideo.FailedToLoad." + args.Message);

        DWHEvent("failed", false, args.Message);

        // OnFailed runs while the state is still LOADING. The NONE state and the retry time 60
        // ahead are set afterwards.
        OnFailed?.Invoke();

        AdState = AdState.NONE;
        NextRetry = ServerTime.GetTimestamp() + 60.0;
    }

    private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Log("RewardedVideo.VideoOpened");
    }

    private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Log("RewardedVideo.VideoStarted");
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Log("RewardedVideo.VideoClosed");

        MainApp.ViewModel.UI.ShowLoading(false);

        // A close with no reward, or with a reward but no OnRewarded handler, goes to OnFailed if
        // one is set.
        if (IsRewarded && OnRewarded != null)
        {
            DWHEvent("finished", true);

            Log("RewardedVideo.HandleRewardBasedVideoClosed.OnRewarded");

            OnRewarded.Invoke();
        }
        else if (OnFailed != null)
        {
            DWHEvent("finished");

            Log("RewardedVideo.HandleRewardBasedVideoClosed.OnFailed");

            OnFailed.Invoke();
        }

        AdState = AdState.NONE;
        // After a close the reload is scheduled 10 ahead, sooner than the 60 used after a failed
        // load.
        NextRetry = ServerTime.GetTimestamp() + 10.0;
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Log("RewardedVideo.VideoRewarded");

        IsRewarded = true;
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Log("RewardedVideo.VideoLeftApplication");

        MainApp.ViewModel.UI.ShowLoading(false);
    }

    private void DWHEvent(string action, bool rewarded = false, string errorMsg = null)
    {
    }

    private void Log(string msg)
    {
        if (MainApp.GameSettingsData.ExternalServicesData.AdMobSettings.Verbose)
            Debug.LogWarning(msg);
    }
}

/*
 * Keeps one interstitial ad loaded and shows it on request. Init, and each close or
 * leave-application event, call RequestAdInstance, which destroys the previous ad, creates a new
 * one with all handlers attached and starts a load. A failed load schedules a retry, which Update
 * performs once the server timestamp reaches it. Show hands the caller's end callback to whichever
 * event ends the ad, and the callback is cleared after it runs once.
 */
using System;
using GoogleMobileAds.Api;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Application = UnityEngine.Application;

internal class InterstitialAdController : IInterstitialAdController
{
    public System.Action OnLoadedChanged { get; set; }

    private AdMobSettings Settings;
    private InterstitialAd InterstitialAd;

    private Action OnVideoEnded;

    /// <summary>
    /// Zero means no retry is pending. Otherwise this holds the ServerTime timestamp at which
    /// Update reloads.
    /// </summary>
    private double NextRetry = 0;


    public bool IsLoaded
    {
        get
        {
            return InterstitialAd != null && InterstitialAd.IsLoaded();
        }
    }
    

    public void Init(AdMobSettings settings)
    {
        Settings = settings;

        RequestAdInstance();
    }

    public void Update()
    {
        // Retries only when a retry is scheduled, no ad is ready and the time has come. Clearing
        // NextRetry first means one failure leads to only one reload.
        if (NextRetry != 0 && !IsLoaded  && ServerTime.GetTimestamp() >= NextRetry)
        {

            NextRetry = 0;

            RequestAdInstance();

        }
    }

    private void RequestAdInstance()
    {
        Log("Interstitial.RequestAdInstance");

        DestroyAd();

        // In test mode the same fixed placement is used on every platform.
        var placement = Settings.TestMode
            ? "ca-app-pub-3940256099942544/1033173712"
            : Settings.Placements.Interstitial;

        InterstitialAd = new InterstitialAd(placement);

        InterstitialAd.OnAdLoaded += HandleOnAdLoaded;
        InterstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        InterstitialAd.OnAdOpening += HandleOnAdOpened;
        InterstitialAd.OnAdClosed += HandleOnAdClosed;
        InterstitialAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        var builder = new AdRequest.Builder();
        AdMobService.SetTestDevices(builder);

        InterstitialAd.LoadAd(builder.Build());
    }

    private void DestroyAd()
    {
        if (InterstitialAd != null)
        {
            InterstitialAd.Destroy();
        }

        InterstitialAd = null;
    }

    private void HandleOnAdLoaded(object sender, EventArgs args)
    {
        Log("Interstitial.HandleOnAdLoaded");

        // Notifies only on success, so AdMobService hears about a newly ready ad. Failures are not
        // reported here.
        OnLoadedChanged?.Invoke();
    }

    private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Log("Interstitial.HandleOnAdFailedToLoad");

        DWHEvent("failed", args.Message);
        // Schedules a reload 60 ahead of the current ServerTime timestamp.
        NextRetry = ServerTime.GetTimestamp() + 60.0;

        if (OnVideoEnded != null)
        {
            OnVideoEnded.Invoke();
            OnVideoEnded = null;
        }
    }

    private void HandleOnAdOpened(object sender, EventArgs args)
    {
        Log("Interstitial.HandleOnAdOpened");
    }

    private void HandleOnAdClosed(object sender, EventArgs args)
    {
        Log("Interstitial.HandleOnAdClosed");


        // Show stops music on iOS, so it is resumed here only if the player has music enabled.
        if (MainApp.Platform == MainApp.PLATFORM.IOS
           && MainApp.Model.GameModel.Music)
        {
            MainApp.PlayMusic();

        }

        DWHEvent("finished");

        if (OnVideoEnded != null)
        {
            OnVideoEnded.Invoke();
            OnVideoEnded = null;
        }

        RequestAdInstance();
    }

    private void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        Log("Interstitial.HandleOnAdLeavingApplication");

        if (OnVideoEnded != null)
        {
            OnVideoEnded.Invoke();
            OnVideoEnded = null;
        }

        RequestAdInstance();
    }

    public void Show(string dwhName, Action onVideoEnded)
    {
        // In the editor no ad is shown and the callback runs at once.
        if (Application.isEditor)
        {
            onVideoEnded?.Invoke();
            return;
        }

        if (IsLoaded)
        {
            Log("Interstitial.Show");

            OnVideoEnded = onVideoEnded;

            DWHEvent("request");

            if (MainApp.Platform == MainApp.PLATFORM.IOS)
            {
                MainApp.StopMusic();
            }

            //Show interstitial
            InterstitialAd.Show();
        }
        else
        {
            // Unlike the editor path, this calls the callback without a null check, so callers
            // must pass one.
            onVideoEnded();
        }
    }

    private void DWHEvent(string action, string errorMsg = null)
    {
    }

    private void Log(string msg)
    {
        if (Settings.Verbose)
            ExternalServices.Applogs.Log(msg, "");
    }

}

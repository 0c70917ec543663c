/*
 * Sets up AdMob for the app. Start reads the AdMob settings, initializes the SDK with the app ID,
 * then builds and initializes the rewarded and interstitial controllers. It also creates a banner
 * controller but leaves it idle. Both video controllers report load changes to one handler, which
 * raises AnyVideoLoaded, and Update passes each frame to both so their retry timers run.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdMobService : MonoBehaviour
{
    private BannerView _bannerView;

    private AdMobSettings Settings;
    private RewardedAdController _RewardedAdController;
    private InterstitialAdController _InterstitialAdController;
    private BannerAdController _BannerAdController;
    public IRewardedAdController RewardedAdController { 
        get
        {
            return _RewardedAdController;
        }
    }
    public IInterstitialAdController InterstitialAdController
    {
        get
        {
            return _InterstitialAdController;
        }
    }

    public BannerAdController BannerAdController
    {
        get
        {
            return _BannerAdController;
        }
    }

    public System.Action AnyVideoLoaded { get; set; }

    /// <summary>
    /// True if either video controller has an ad ready. It reads both controllers, so it can only
    /// be used after Start has created them.
    /// </summary>
    public bool IsAnyVideoLoaded
    {
        get
        {
            return _InterstitialAdController.IsLoaded || _RewardedAdController.IsLoaded;
        }
    }

    void Start()
    {
        Settings = MainApp.GameSettingsData.ExternalServicesData.AdMobSettings;
        
        Debug.Log("AdMobService Start " + Settings.AppId);

        if (Settings.TestMode)
        {
            Debug.Log("AdMobService TEST MODE");
        }

        MobileAds.Initialize(Settings.AppId);

        _RewardedAdController = new RewardedAdController();
        _RewardedAdController.Init(Settings);
        _RewardedAdController.OnVideoLoadedChanged += OnVideoLoadedChanged;

        _InterstitialAdController = new  InterstitialAdController();
        _InterstitialAdController.Init(Settings);
        _InterstitialAdController.OnLoadedChanged += OnVideoLoadedChanged;

        // The banner controller stays uninitialized here. It gets its BannerView and makes its
        // first request only when LoadBannerAd runs.
        _BannerAdController = new BannerAdController();

    }

    public void LoadBannerAd()
    {
        // Creates the banner only once. Later calls leave the existing BannerView untouched.
        if (_bannerView == null)
        {
            InitBannerView();
        }
    }


    private void InitBannerView()
    {
        var id = Settings.Placements.Banner;

        // In test mode a fixed placement ID per platform replaces the configured one. On any other
        // platform the configured ID is kept.
        if (MainApp.GameSettingsData.ExternalServicesData.AdMobSettings.TestMode)
        {
            if (MainApp.Platform == MainApp.PLATFORM.ANDROID)
            {
                id = "ca-app-pub-3940256099942544/5224354917";
            }
            else if (MainApp.Platform == MainApp.PLATFORM.IOS)
            {
                id = "ca-app-pub-3940256099942544/1712485313";
            }
        }

        _bannerView = new BannerView(id, AdSize.Banner, AdPosition.Bottom);

        _BannerAdController.Init(_bannerView);
      
    }

    void Update()
    {
        _InterstitialAdController.Update();

        _RewardedAdController.Update();
    }

    /// <summary>
    /// Adds each configured test device ID to the request builder, but only when EnableTestDevices
    /// is set. The banner, interstitial and rewarded loaders all call this before building their
    /// requests.
    /// </summary>
    public static void SetTestDevices(AdRequest.Builder builder)
    {
        if (MainApp.GameSettingsData.ExternalServicesData.AdMobSettings.EnableTestDevices)
        {
            var devices = MainApp.GameSettingsData.ExternalServicesData.AdMobSettings.TestDevices;

            foreach (string device in devices)
            {
                Debug.LogWarning("RewardedVideo.Load.AddedTestDevice." + device);

                builder.AddTestDevice(device);
            }
        }
    }

    private void OnVideoLoadedChanged()
    {
        // A change is passed on only when it leaves some ad ready. Losing an ad raises nothing.
        if (_RewardedAdController.IsLoaded || _InterstitialAdController.IsLoaded)
        {
            AnyVideoLoaded?.Invoke();
        }
    }
}

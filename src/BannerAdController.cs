/*
 * Wraps one BannerView. Init subscribes to its events, sends a load request built with the shared
 * test-device helper, and applies the current visibility. The SDK load callbacks set IsLoaded, and
 * Show and Hide set a hidden flag whose setter pushes the state onto the view.
 */
using GoogleMobileAds.Api;
using System;

public class BannerAdController : IBannerlAdController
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

    BannerView _bannerView;

    bool _isHidden = false;

    bool _isLoaded = false;

    private bool IsHidden
    {
        get
        {
            return _isHidden;
        }
        // Setting the flag hides or shows the view straight away through RefreshVisibility.
        set
        {
            _isHidden = value;
            RefreshVisibility();
        }
    }

    /// <summary>
    /// Every assignment, even of the same value, invokes the OnVideoLoadedChanged callback if one
    /// is set.
    /// </summary>
    public bool IsLoaded
    {
        get
        {
            return _isLoaded;
        }
        private set
        {
            _isLoaded = value;
            _OnVideoLoadedChanged?.Invoke();
        }
    }

    public void Init(BannerView bannerView)
    {
        // This runs before _bannerView is set, so it only resets the flag and notifies. Nothing
        // touches the view yet.
        IsLoaded = false;

        _bannerView = bannerView;

        _bannerView.OnAdLoaded += HandleOnAdLoaded;
        _bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        _bannerView.OnAdOpening += HandleOnAdOpened;
        _bannerView.OnAdClosed += HandleOnAdClosed;
        _bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;


        AdRequest.Builder builder = new AdRequest.Builder();
        AdMobService.SetTestDevices(builder);

        _bannerView.LoadAd(builder.Build());

        // Applies any Hide or Show made before Init, since RefreshVisibility skipped the null view
        // at that time.
        RefreshVisibility();

    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        IsLoaded = true;

        Log("HandleAdLoaded event received");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        IsLoaded = false;

        Log("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        Log("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        Log("HandleAdClosed event received");
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        Log("HandleAdLeavingApplication event received");
    }

    /// <summary>
    /// Writes only when the AdMob Verbose setting is on.
    /// </summary>
    private void Log(string msg)
    {
        if (MainApp.GameSettingsData.ExternalServicesData.AdMobSettings.Verbose)
            UnityEngine.Debug.LogWarning(msg);
    }

    public void Show()
    {
        IsHidden = false;
    }

    public void Hide()
    {
        IsHidden = true;
    }

    /// <summary>
    /// Does nothing until Init has provided a BannerView.
    /// </summary>
    private void RefreshVisibility()
    {
        if (_bannerView != null)
        {
            if (IsHidden)
            {
                _bannerView.Hide();
            }
            else
            {
                _bannerView.Show();
            }

        }
    }

}

/*
 * Rewarded controller that never has an ad. It reports neither loaded nor loading, and Show always
 * calls the failure callback, which must not be null.
 */
using System;
using UnityEngine;

public class RewardedAdControllerDummy : IRewardedAdController
{

    private System.Action _OnVideoLoadedChanged;
    public System.Action OnVideoLoadedChanged
    {
        get
        {
            return _OnVideoLoadedChanged;
        }
        set{
            _OnVideoLoadedChanged = value;
        }
    }
    public bool IsLoading { get { return false; } }
    public void Show(string dwhName, Action onVideoRewarded, Action onVideoFailed)
    {
        onVideoFailed();
    }

    public bool IsLoaded { get { return false; }  }

    public void Update()
    {

    }

    public void Init(AdMobSettings settings)
    {

    }
}

/*
 * Interstitial controller that never has an ad. It reports not loaded, and Show immediately calls
 * the end callback.
 */
using System;
using UnityEngine;

public class InterstitialAdControllerDummy : IInterstitialAdController
{
    public void Show(string dwhName, Action onVideoEnded)
    {
        onVideoEnded();
    }

    public Action OnLoadedChanged { get; set; }
    public bool IsLoaded { get { return false; } }

    public void Update()
    {
        
    }

    public void Init(AdMobSettings settings)
    {

    }
}

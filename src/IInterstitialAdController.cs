/*
 * Interstitial contract that shows an ad under a dwhName and calls onVideoEnded when it ends.
 */
using System;

public interface IInterstitialAdController : IAdController
{
	Action OnLoadedChanged { get; set; }

	void Show(string dwhName, Action onVideoEnded);
}

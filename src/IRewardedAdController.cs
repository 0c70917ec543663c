/*
 * Rewarded contract that adds a loading flag, a load-change callback, and Show with reward and
 * failure callbacks.
 */
using System;

public interface IRewardedAdController : IAdController
{
	Action OnVideoLoadedChanged { get; set; }

	bool IsLoading { get; }

	void Show(string dwhName, Action onVideoRewarded, Action onVideoFailed);
}

/*
 * Plays a rewarded video for a named placement and reports results through a callback and a
 * VideoAdEvent.
 */
using System;

public interface IAdsProvider
{
	event EventHandler<VideoAdEventArgs> VideoAdEvent;

	void PlayRewardedVideo(OnRewardedVideoFinished callback, string placement);
}

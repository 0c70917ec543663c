/// <summary>
/// Callback type that receives a VideoAdStatus when a rewarded video finishes.
/// </summary>
public delegate void OnRewardedVideoFinished(VideoAdStatus status);

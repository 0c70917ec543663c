/*
 * Serializable ad settings: an app id, test and logging switches, test device ids, and a placement
 * string each for banner, interstitial and rewarded ads.
 */
using System;

[Serializable]
public struct AdMobSettings
{
	public string AppId;

	public bool TestMode;

	public bool Verbose;

	public bool EnableTestDevices;

	public string[] TestDevices;

	public AdMobSettings.AdPlacements Placements;

	[Serializable]
	public struct AdPlacements
	{
		public string Banner;

		public string Interstitial;

		public string Rewarded;
	}
}

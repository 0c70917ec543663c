/*
 * Groups the settings structs of six external services into one serializable struct, with one
 * field per service.
 */
using System;

[Serializable]
public struct ExternalServicesData
{
	public AdMobSettings AdMobSettings;

	public OneSignalSettings OneSignalSettings;

	public AppsflyerSettings AppsflyerSettings;

	public FacebookSettings FacebookSettings;

	public DWHSettings DWHSettings;

	public ApplogsSettings ApplogsSettings;
}

/*
 * Serializable settings holding an enabled switch, a detailed-logging switch, a developer key and
 * an iOS app id.
 */
using System;

[Serializable]
public struct AppsflyerSettings
{
	public bool Enabled;

	public bool DetailedLogging;

	public string DeveloperKey;

	public string IosAppId;
}

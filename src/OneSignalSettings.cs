/*
 * Serializable settings with enabled and verbose flags plus an app id string.
 */
using System;

[Serializable]
public struct OneSignalSettings
{
	public bool Enabled;

	public bool Verbose;

	public string AppId;
}

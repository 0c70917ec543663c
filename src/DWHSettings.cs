/*
 * Serializable settings for DWH: enabled and verbose flags, a name, a password and an endpoint
 * URL.
 */
using System;

[Serializable]
public struct DWHSettings
{
	public bool Enabled;

	public bool Verbose;

	public string Name;

	public string Password;

	public string UrlEndpoint;
}

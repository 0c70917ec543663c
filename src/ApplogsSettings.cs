/*
 * Serializable settings for applogs: an enabled flag plus project, type and endpoint URL strings.
 */
using System;

[Serializable]
public struct ApplogsSettings
{
	public bool Enabled;

	public string Project;

	public string Type;

	public string UrlEndpoint;
}

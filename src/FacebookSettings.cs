/*
 * Serializable settings with two flags, one for enabled and one for logging.
 */
using System;

[Serializable]
public struct FacebookSettings
{
	public bool Enabled;

	public bool Logging;
}

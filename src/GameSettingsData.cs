/*
 * The settings root that MainApp reads as JSON from the GameSettings resource.
 */
using System;

[Serializable]
public struct GameSettingsData
{
	public ExternalServicesData ExternalServicesData;
}

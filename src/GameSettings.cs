/*
 * Asset that stores a GameSettingsData instance as a ScriptableObject.
 */
using UnityEngine;

public class GameSettings : ScriptableObject
{
    public GameSettingsData GameSettingsData;
}

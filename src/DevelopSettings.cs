/*
 * Serializable development settings that hold only a language string.
 */
using System;

[Serializable]
public struct DevelopSettings
{
	public string Language;
}

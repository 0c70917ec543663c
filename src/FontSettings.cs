/*
 * Serializable TextMeshPro font setup: a default font plus pairs that map a language string to a
 * font asset.
 */
using System;
using TMPro;

[Serializable]
public struct FontSettings
{
	public TMP_FontAsset DefaultFont;

	public FontSettings.LanguageFont[] LanguageFonts;

	[Serializable]
	public struct LanguageFont
	{
		public string Language;

		public TMP_FontAsset Font;
	}
}

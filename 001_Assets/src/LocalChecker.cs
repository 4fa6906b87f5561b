/*
 * Serializable data for localization: a settings asset that lists each language's key, fonts and
 * matching system language, plus two row types that hold translated text. The Get methods on the
 * rows fall back to the row's key when no text is found, and they cut text that is longer than
 * lengthRestriction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
[CreateAssetMenu(menuName = "TSLocalization/Test", fileName = "LocalizationTest")]
public class LocalizationSettings : ScriptableObject
{
	public List<LanguageSetting> languageSettings = new List<LanguageSetting>();
}

[System.Serializable]
public class LanguageSetting
{
	public string name;
	public string languageString;
	public Font font;
	/// <summary>
	/// If this is left at Unknown, the setting is never picked from the device language, because
	/// TSLocalization skips that lookup when the system language is Unknown.
	/// </summary>
	public SystemLanguage unityRepresentative = SystemLanguage.Unknown;
	public List<string> useDefaultAndroidFonts = new List<string>();
	public List<string> useDefaultiOSFonts = new List<string>();
	public List<string> useDefaultStandard = new List<string>();
	/// <summary>
	/// Caches one resolved font per font size for this language. It is hidden in the inspector, and
	/// Unity does not serialize it because it is a Dictionary.
	/// </summary>
	[HideInInspector]
	public Dictionary<int, Font> loadedFonts = new Dictionary<int, Font>();
}

[System.Serializable]
public class SpilLocalizationData
{
	public List<ParsedLocalizationRow> CONTENT;
}

[System.Serializable]
public class ParsedLocalizationRow
{
	public string translationKey;
	public int lengthRestriction;
	public string value;

	/// <summary>
	/// A null or empty value returns translationKey, unless emptyStringIfNotExists is set; then it
	/// returns an empty string. A value of "Hello world" with lengthRestriction 5 returns "Hello".
	/// </summary>
	public string Get(bool emptyStringIfNotExists = false)
	{
		string convertedString = value ?? string.Empty;
		if (string.IsNullOrEmpty(convertedString) && !emptyStringIfNotExists)
		{
			return translationKey;
		}

		if (lengthRestriction > 0 && convertedString.Length > lengthRestriction)
		{
			convertedString = convertedString.Substring(0, lengthRestriction);
		}
		return convertedString;
	}
}

[System.Serializable]
public class SpilLocalizationRow
{
	public int stringId;
	public string stringName;
	public int lengthRestriction;
	public string enus;
	public string engb;
	public string nlnl;
	public string frfr;
	public string dede;
	public string eses;
	public string ptbr;
	public string itit;
	public string svse;
	public string plpl;
	public string ruru;
	public string enid;
	public string jpjp;
	public string koko;
	public string chinesecn;
	public string trtr;
	public string zhtw;

	public string Get(LanguageSetting activeLanguageSetting, bool emptyStringIfNotExists = false)
	{
		string convertedString = string.Empty;
		// Matching is exact and case-sensitive. Any language string not listed here returns
		// stringName, even when emptyStringIfNotExists is set.
		switch (activeLanguageSetting.languageString)
		{
			case "en-US":
				convertedString = enus;
				break;
			case "en-GB":
				convertedString =  engb;
				break;
			case "nl-NL":
				convertedString = nlnl;
				break;
			case "fr-FR":
				convertedString = frfr;
				break;
			case "de-DE":
				convertedString = dede;
				break;
			case "es-ES":
				convertedString = eses;
				break;
			case "pt-BR":
				convertedString = ptbr;
				break;
			case "it-IT":
				convertedString = itit;
				break;
			case "sv-SE":
				convertedString = svse;
				break;
			case "pl-PL":
				convertedString = plpl;
				break;
			case "ru-RU":
				convertedString = ruru;
				break;
			case "en-ID":
				convertedString = enid;
				break;
			case "jp-JP":
				convertedString = jpjp;
				break;
			case "ko-KO":
				convertedString = koko;
				break;
			case "CHINESE-CN":
				convertedString = chinesecn;
				break;
			case "tr-TR":
				convertedString = trtr;
				break;
			case "zh-TW":
				convertedString = zhtw;
				break;
			default:
				return stringName;
		}

		// Only null counts as missing here, so an empty translation is returned as empty and is
		// not replaced by stringName.
		if (convertedString == null && !emptyStringIfNotExists)
		{
			return stringName;
		}
		if (convertedString == null)
		{
			convertedString = string.Empty;
		}

		// A lengthRestriction of zero or less means there is no limit.
		if (lengthRestriction > 0 && convertedString.Length > lengthRestriction)
		{
			convertedString = convertedString.Substring(0, lengthRestriction);
		}

		return convertedString;
	}
}

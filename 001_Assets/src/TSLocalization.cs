using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// Loads and parse the string data files into dictionaries. Reloads strings and fonts if language is changed
/// </summary>
public class TSLocalization : Singleton<TSLocalization>
{
	public static bool IsLocalizationEnabled = true;  //for devs

	public string localizationFileName = "Localization/";			// Resources/Localization/

	
	public LocalizationSettings settings;
	public bool isInitialized { get; private set; }
	public bool IsFallbackLanguage { get; private set; }

	private LanguageSetting activeLanguageSetting;		//the active language 
	private Dictionary<string, ParsedLocalizationRow> activeLocalizationRows = new Dictionary<string, ParsedLocalizationRow>();

	private static string currentLocalizationIdentifier;
	private static bool useTestLocalization;

    //for updating the language when a new language is selected
	public delegate void TSLocalizationUpdateHandler();
	public event TSLocalizationUpdateHandler OnLocalizationUpdated;

    /// <summary>
    /// Creates the localisaton
    /// </summary>
	private void Awake()
	{
		if (activeLanguageSetting == null || string.IsNullOrEmpty(activeLanguageSetting.name) || activeLocalizationRows == null)
		{
			StartCoroutine(InitLocalization());
		}
	}


	internal void SetLocalization(string languageString)
	{
		currentLocalizationIdentifier = languageString;
	}

    /// <summary>
    /// Inits the localisation up
    /// Load localization from device/OS into the game
    /// </summary>
    /// <returns></returns>
    private IEnumerator InitLocalization()
	{
        IsFallbackLanguage = false;

        if (settings == null)  //if not set take the file from the path.
		{
			ResourceRequest resourceLoad = Resources.LoadAsync<LocalizationSettings>("Localization/LocalizationSettings");

            // Wait until the settings are loaded
            while(!resourceLoad.isDone)
            {
                yield return null;
            }

			settings = resourceLoad.asset as LocalizationSettings;
		}

		if (settings == null)  //still not set . Nothing to do return
		{
			Debug.LogError("The localization settings script object is not set");
			yield break;
		}

		string languageString = currentLocalizationIdentifier;  // if you want the test localization not the device lacal

		if (!string.IsNullOrEmpty(languageString)) //If there is something in languageString
		{
			StartCoroutine(LoadLocalization(languageString, delegate { }));
			yield break;
		}

        // get language from OS
        SystemLanguage systemLanguage = Application.systemLanguage;


        //ApplicationLanguage needto be hard coded to replace stuff because unity doesnt have all the language or is different
        if (systemLanguage == SystemLanguage.Chinese)
            systemLanguage = SystemLanguage.ChineseSimplified;

        // the language setting holds the language string used to load the json
        LanguageSetting setting = settings.languageSettings[0]; // Use first language as default

        //if it didnt have unkown take the setting language from the device
        if (systemLanguage != SystemLanguage.Unknown)
        {
            // Tries to find the specific language
            LanguageSetting unityLanguage = settings.languageSettings.Find((LanguageSetting l) => { return l.unityRepresentative == systemLanguage; });

            // if the unity language setting was the same then it  will be overwriten by the specific langauge
            if (unityLanguage != null)
            {
                setting = unityLanguage;
            }
            else
            {
                IsFallbackLanguage = true;
            }
        }

        // Load the setting that is close to unity
        if (setting != null)
        {
            languageString = setting.languageString;
            StartCoroutine(LoadLocalization(languageString, (bool succes) => {
                if (succes)
                {
                    SetLocalization(languageString);
                }

            }));
        }
    }

    /// <summary>
    /// loads the localization files
    /// </summary>
    /// <param name="languageString">language string of the language to load</param>
    /// <param name="callback">called with whether loading succeeded</param>
    /// <returns></returns>
        public IEnumerator LoadLocalization(string languageString, Action<bool> callback)
    {
        if (string.IsNullOrEmpty(languageString)) //text file is empty
        {
            Debug.LogError("No language string has been set in the localization!");
            callback(false);
            yield break;
        }

        if (settings == null)//is the setting file is empty? then it isgoing to give a warning and file the file with settings
        {
            Debug.LogError("The localozation setting scripte object is not set");
            callback(false);
            yield break;
        }

        if (activeLanguageSetting != null && activeLanguageSetting.languageString == languageString)   //if language is already loaded... break
        {
            callback(true);
            yield break;
        }

        LanguageSetting languageSetting = settings.languageSettings.Find((LanguageSetting l) => { return l.languageString == languageString; });  // find the setting for the language string.

        if (languageSetting == null)
        {
            Debug.LogError("Could not load language settings for given language string: " + languageString);
            callback(false);
            yield break;
        }

        string fileName = localizationFileName + languageString.Replace("-", string.Empty).ToLower();  // Resources/Localization/ + the language string without dashes

        ResourceRequest localizationLoadingRequest = Resources.LoadAsync<TextAsset>(fileName); // waits for files to be loaded
        while (!localizationLoadingRequest.isDone)
        {
            yield return null;
        }

        TextAsset localizationAsset = localizationLoadingRequest.asset as TextAsset;  //sets the text

        if (localizationAsset == null)  // the text asset could not be loaded
        {
            Debug.LogError("LocalizationData: Could not load localization data. Name: " + fileName);
            callback(false);
            yield break;
        }

        // makes the asset usable thorugh parsed row to whatever u want to use it for.
        SpilLocalizationData currentLocalization = null;
        
        try
        {
            currentLocalization = JsonUtility.FromJson<SpilLocalizationData>(localizationAsset.text);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        if (currentLocalization == null)  // the asset text could not be parsed
        {
            Debug.LogError("Could not convert the asset text to SpilLocalizationData");
            callback(false);
            yield break;
        }

        
        activeLanguageSetting = languageSetting;  // makes the file usable
        activeLocalizationRows.Clear(); // kill all the other localizations, im not interested in

        for (int i = 0; i < currentLocalization.CONTENT.Count; i++)  //gets every row from the database
        {
            ParsedLocalizationRow newRow = currentLocalization.CONTENT[i];

            if (string.IsNullOrEmpty(newRow.translationKey))
            {
                Debug.LogWarning("TSLocalization: data row has null \"stringName\"! Skipping entry");
                continue;
            }
            
            if (activeLocalizationRows.ContainsKey(newRow.translationKey))
            {
                continue;
            }
            
            activeLocalizationRows.Add(newRow.translationKey, newRow);
        }

        if (OnLocalizationUpdated != null)
        {
            OnLocalizationUpdated();  // if theres somehting in onlocalization then run it.
        }

        callback(true);

        isInitialized = true;
    }

    //gets the tranlsation for a specific textstring.
    public string GetTranslation(string key, bool emptyStringIfNotExists = false)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        string translated = emptyStringIfNotExists ? string.Empty : key;

        if (IsLanguagesSet && activeLocalizationRows.ContainsKey(key))
        {
            translated = activeLocalizationRows[key].Get(emptyStringIfNotExists);
        }

        if (useTestLocalization)
        {
            char[] chars = new char[key.Length];

            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = '*';
            }
            translated = new string(chars);
        }

        return translated;
    }

    /// <summary>
    /// Gets the font for the active language and font size
    /// </summary>
    /// <param name="fontSize"></param>
    /// <returns></returns>
    public Font GetFont(int fontSize)
    {
        if (!IsLanguagesSet)
        {
            return null;
        }

        if (activeLanguageSetting.loadedFonts.ContainsKey(fontSize)) //Make sure we don't load additional/unnecessary fonts!
        {
            return activeLanguageSetting.loadedFonts[fontSize];
        }

        // Checks the platform first
        List<string> osNames = new List<string>();

        //Check which fonts need to be searched
        if (Application.platform == RuntimePlatform.Android)
        {
            osNames = activeLanguageSetting.useDefaultAndroidFonts;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            osNames = activeLanguageSetting.useDefaultiOSFonts;
        }
        else
        {
            osNames = activeLanguageSetting.useDefaultStandard;
        }

        string fontName = string.Empty;

        //Search what font can be found on the device
        if (osNames != null && osNames.Count > 0)
        {
            //Get search fonts as list for Contains
            List<string> installedFonts = new List<string>(Font.GetOSInstalledFontNames());

            for (int i = 0; i < osNames.Count; i++)
            {
                if (installedFonts.Contains(osNames[i]))
                {
                    fontName = osNames[i];
                    break;
                }
            }
        }

        //Check if a font is found, otherwise use default one
        if (!string.IsNullOrEmpty(fontName)) // if from OS the esth valid then apply it
        {            
            Font newFont = Font.CreateDynamicFontFromOSFont(fontName, fontSize);
            activeLanguageSetting.loadedFonts.Add(fontSize, newFont);
        }
        else  // if not then use the default font from the language setting
        {
            activeLanguageSetting.loadedFonts.Add(fontSize, activeLanguageSetting.font);
        }

        return activeLanguageSetting.loadedFonts[fontSize];
    }


    public List<LanguageSetting> AllLanguagesNames
    {
        get
        {
            if (settings == null)
            {
                return new List<LanguageSetting>();
            }
            return settings.languageSettings;
        }
    }

    public LanguageSetting CurrentLanguage
    {
        get 
        {
            if (activeLanguageSetting == null)
            {
                return null;
            }
            return activeLanguageSetting;
        }
    }

    public bool IsLanguagesSet
    {
        get
        {
            if (settings == null)
            {
                return false;
            }
            if (activeLanguageSetting == null)
            {
                return false;
            }
            if (activeLocalizationRows == null || activeLocalizationRows.Count == 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Get the index of a language with 'x' name
    /// </summary>
    /// <param name="languageName">x name</param>
    /// <returns></returns>
    public int GetLanguageIndex(string languageName)
	{
		List<LanguageSetting> languages = AllLanguagesNames;

		for (int i = 0; i < languages.Count; i++)
		{
			if (languages[i].name == languageName)
			{
				return i;
			}
		}
		return -1;
	}

   
    public string GetNextLanguage(int currentLanguage)  // switches the next language
	{
		List<LanguageSetting> languages = AllLanguagesNames;

		if (currentLanguage >= languages.Count - 1)
		{
			currentLanguage = -1;
		}

		currentLanguage++;

		return languages[currentLanguage].name;
	}

  
    public string GetPreviousLanguage(int currentLanguage)  // Used to go back to original language
	{
		List<LanguageSetting> languages = AllLanguagesNames;

		if (currentLanguage <= 0)
		{
			currentLanguage = languages.Count;
		}

		currentLanguage--;

		return languages[currentLanguage].name;
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Data manager. Lives in Main scene.
/// Handles loading, saving, and initializing the game databases (DataSheet and PlayerData).
///
/// Developers:
/// Check the always-on check-box in inspector for Data Manager in the Main scene.
/// </summary>
public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// The parsed version of the datasheet.
    /// </summary>
    public const string parsedDataSheetFileName = "datasheet_parsed";

    /// <summary>
    /// The sub path of the parsed json for the data sheet.
    /// </summary>
    public const string parsedDataSheetSubPath = "data/";

    /// <summary>
    /// File name of the local player data.
    /// </summary>
    public const string playerDataLocalFileName = "PlayerData";
    /// <summary>
    /// The local player data sub path.
    /// </summary>
    public const string playerDataLocalSubPath = "Player";

    /// <summary>
    /// Callback for loading local datasheet
    /// </summary>
    private Action<bool> loadLocalDataSheetCallback;

    /// <summary>
    /// Routine for loading local datasheet
    /// </summary>
    private Coroutine loadLocalDataSheetRoutine;

    /// <summary>
    /// Callback for loading player data locally
    /// </summary>
    private Action<bool> loadLocalPlayerDataCallback;

    /// <summary>
    /// Routine for loading local player data
    /// </summary>
    private Coroutine loadLocalPlayerDataRoutine;

    /// <summary>
    /// The time stamp when the datasheet version was last checked online.
    /// </summary>
    private DateTime latestDataSheetVersionCheck;

    /// <summary>
    /// The time stamp when the campaign levels version was last checked online.
    /// </summary>
    private DateTime latestCampaignLevelsVersionCheck;

    /// <summary>
    /// The online data sheet version.
    /// </summary>
    private int onlineDataSheetVersion = -1;

    /// <summary>
    /// The online campaign levels version.
    /// </summary>
    private int onlineCampaignLevelsVersion = -1;

    /// <summary>
    /// Callback for requesting online datasheet version.
    /// </summary>
    private Action<int> onlineRequestDataSheetVersionCallback;

    /// <summary>
    /// Web request for the datasheet version.
    /// </summary>
    private WebRequest<IntResponse> requestDataSheetVersion;

    /// <summary>
    /// Callback for requesting online datasheet.
    /// </summary>
    private Action<bool> onlineRequestDataSheetDownloadCallback;

    /// <summary>
    /// Web request for the datasheet.
    /// </summary>
    private WebRequest<StringResponse> requestDataSheetDownload;

    /// <summary>
    /// Callback for uploading online PlayerData.
    /// </summary>
    private Action<bool> onlineRequestPlayerDataUploadCallback;

    /// <summary>
    /// Web request to upload online PlayerData.
    /// </summary>
    private WebRequest<BoolResponse> requestPlayerDataUpload;

    /// <summary>
    /// Callback for downloadign online PlayerData.
    /// </summary>
    private Action<PlayerData> onlineRequestPlayerDataDownloadCallback;

    /// <summary>
    /// Web request to download online PlayerData.
    /// </summary>
    private WebRequest<StringResponse> requestPlayerDataDownload;

    /// <summary>
    /// Callback for requesting online campaign levels version.
    /// </summary>
    private Action<int> onlineRequestCampaignLevelsVersionCallback;

    /// <summary>
    /// Web request for the campaign levels version.
    /// </summary>
    private WebRequest<IntResponse> requestCampaignLevelsVersion;

    /// <summary>
    /// Callback for requesting online campaign levels.
    /// </summary>
    private Action<bool> onlineRequestCampaignLevelsDownloadCallback;

    /// <summary>
    /// Web request for the campaign levels.
    /// </summary>
    private WebRequest<StringResponse> requestCampaignLevelsDownload;

    /// <summary>
    /// The datasheet parsed from JSON the constant parsedDataSheetFileName
    /// </summary>
    public static ParsedDataSheet DataSheet { get; private set; }

    /// <summary>
    /// The player data parsed from JSON resiging in local plater data path
    /// </summary>
    public static PlayerData PlayerData { get; private set; }

    /// <summary>
    /// Incredibly ultra super ugly hack to fix a Unity editor bug
    /// https://issuetracker.unity3d.com/issues/alwaysautosave-applicationdotisfocused-returns-false-sometimes-when-focusing-the-editor-window
    /// </summary>
    private DateTime editorFocusTimestampHack;

    private void OnApplicationFocus(bool isFocused)
    {
        if (!isFocused)
        {
            return;
        }

        if (TutorialManager.TutorialState != TutorialState.NONE || TutorialManager.ShouldPlayTutorial)
        {
            return;
        }

        if (Application.isEditor)
        {
            if (DateTime.UtcNow < editorFocusTimestampHack + new TimeSpan(0, 0, 5))
            {
                return;
            }

            editorFocusTimestampHack = DateTime.UtcNow;
        }

        // Can't multitask if the app is put to sleep, so this is OK
        this.StopAllCoroutines();

        // Restart tasks that might have been canceled by putting game to sleep

        if (this.loadLocalDataSheetCallback != null)
        {
            var callback = this.loadLocalDataSheetCallback;
            this.loadLocalDataSheetCallback = null;
            this.LoadLocalDataSheet(callback);
        }

        if (this.loadLocalPlayerDataCallback != null)
        {
            var callback = this.loadLocalPlayerDataCallback;
            this.loadLocalPlayerDataCallback = null;
            this.LoadLocalPlayerData(callback);
        }

        if (this.onlineRequestDataSheetVersionCallback != null)
        {
            RequestOnlineDataSheetVersion(this.onlineRequestDataSheetVersionCallback);
        }
        else if (DateTime.UtcNow > latestDataSheetVersionCheck.AddHours(1))
        {
            Singleton<GameController>.Instance.UpdateDataSheetIfOutOfDate();
        }

        if (this.onlineRequestDataSheetDownloadCallback != null)
        {
            RequestOnlineDataSheetDownload(this.onlineRequestDataSheetDownloadCallback);
        }

        if (this.onlineRequestCampaignLevelsVersionCallback != null)
        {
            RequestOnlineCampaignLevelsVersion(this.onlineRequestCampaignLevelsVersionCallback);
        }
        else if (DateTime.UtcNow > latestCampaignLevelsVersionCheck.AddHours(1))
        {
            Singleton<GameController>.Instance.UpdateCampaignLevelsIfOutOfDate();
        }

        if (this.onlineRequestCampaignLevelsDownloadCallback != null)
        {
            RequestOnlineCampaignLevelsDownload(this.onlineRequestCampaignLevelsDownloadCallback);
        }

        if (this.onlineRequestPlayerDataUploadCallback != null)
        {
            UploadPlayerData(this.onlineRequestPlayerDataUploadCallback);
        }

        if (this.onlineRequestPlayerDataDownloadCallback != null)
        {
            DownloadPlayerData(this.onlineRequestPlayerDataDownloadCallback);
        }
    }

    /// <summary>
    /// Called when the game is actually closed (e.g. the user is closing the app from tasklist)
    /// </summary>
    public override void OnDestroy()
    {
        if (this.requestDataSheetVersion != null)
        {
            this.requestDataSheetVersion.Abort();
        }

        if (this.requestDataSheetDownload != null)
        {
            this.requestDataSheetDownload.Abort();
        }

        if (this.requestPlayerDataUpload != null)
        {
            this.requestPlayerDataUpload.Abort();
        }

        if (this.requestPlayerDataDownload != null)
        {
            this.requestPlayerDataDownload.Abort();
        }

        if (this.requestCampaignLevelsVersion != null)
        {
            this.requestCampaignLevelsVersion.Abort();
        }

        if (this.requestCampaignLevelsDownload != null)
        {
            this.requestCampaignLevelsDownload.Abort();
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Load and parse the raw local datasheet file. This is always done on startup of main scene.
    /// </summary>
    /// <param name="callback">The callback when finished.</param>
    /// <returns>A routine</returns>
    public Coroutine LoadLocalDataSheet(Action<bool> callback)
    {
        if (this.loadLocalDataSheetCallback != null)
        {
            Debug.LogError("Already loading local data sheet!");
            return null;
        }

        this.loadLocalDataSheetCallback = callback;
        this.loadLocalDataSheetRoutine = this.StartCoroutine(this.LoadLocalDataSheetRoutine());
        return this.loadLocalDataSheetRoutine;
    }

    /// <summary>
    /// Loads , merges and parse local player data. This is done always on startup of main scene.
    /// </summary>
    /// <param name="callback">The callback when this operation is complete.</param>
    /// <returns>A routine.</returns>
    public Coroutine LoadLocalPlayerData(Action<bool> callback)
    {
        if (this.loadLocalPlayerDataCallback != null)
        {
            Debug.LogError("Already loading local player data!");
            callback(false);
            return null;
        }

        this.loadLocalPlayerDataCallback = callback;

        string raw = IOUtil.LoadText(playerDataLocalFileName, playerDataLocalSubPath);
        PlayerData pData = null;
        try
        {
            if (!string.IsNullOrEmpty(raw))
            {
                pData = JsonUtility.FromJson<PlayerData>(raw);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        this.loadLocalPlayerDataRoutine = this.StartCoroutine(this.LoadPlayerDataRoutine(pData));

        return this.loadLocalPlayerDataRoutine;
    }

    /// <summary>
    /// Loads and parse the player local player data file. This is done always on startup of main scene.
    /// </summary>
    /// <param name="pData">The player data found so far</param>
    /// <returns>A routine</returns>
    private IEnumerator LoadPlayerDataRoutine(PlayerData pData)
    {
        bool isNewPlayerData = false;

        PlayerData = pData;

        if (PlayerData == null)
        {
            PlayerData = new PlayerData();
            TutorialManager.ShouldPlayTutorial = true;
            isNewPlayerData = true;
        }

        while (DataSheet == null)
        {
            yield return null;
        }

        yield return null;

        if (isNewPlayerData)
        {
            PlayerData.Currencies.currencyData.ticketAmount = PlayerData.Experience.PlayerMaxTickets;
            PlayerData.Currencies.RaiseUpdateCurrencyEventManually();
        }

        List<DataCharacter> defaultUnlockedCharacters = DataSheet.Characters.GetUnlockedByDefault();
        for (int i = 0; i < defaultUnlockedCharacters.Count; i++)
        {
            PlayerData.CharacterUnlocks.UnlockCharacter(defaultUnlockedCharacters[i].identifier, defaultUnlockedCharacters[i].group, SpilWalletUtil.Reason_ItemBought, "Default Unlock");
        }

        List<DataRide> defaultUnlockedRides = DataSheet.Rides.GetUnlockedByDefault();
        for (int i = 0; i < defaultUnlockedRides.Count; i++)
        {
            PlayerData.RideUnlocks.UnlockRide(defaultUnlockedRides[i].identifier, defaultUnlockedRides[i].group, SpilWalletUtil.Reason_ItemBought, "Default Unlock");
        }

        SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_ItemBought);

        if (PlayerData.CharacterSkinSelections.mainSelectedSkin == null)
        {
            PlayerData.CharacterSkinSelections.mainSelectedSkin = new PlayerSkinSelection(-1, null);
        }

        if (PlayerData.CharacterSkinSelections.mainSelectedSkin.group == -1)
        {
            PlayerData.CharacterSkinSelections.SelectSkin(DataSheet.Characters.First.group, DataSheet.Characters.First.identifier);
        }

        if (PlayerData.RideSkinSelections.mainSelectedSkin == null)
        {
            PlayerData.RideSkinSelections.mainSelectedSkin = new PlayerSkinSelection(-1, null);
        }

        if (PlayerData.RideSkinSelections.mainSelectedSkin.group == -1)
        {
            PlayerData.RideSkinSelections.SelectSkin(DataSheet.Rides.First.group, DataSheet.Rides.First.identifier);
        }

        // Frame break
        yield return null;

        if (!isNewPlayerData)
        {
            AchievementUtil.DidCompleteAchievement(5, false, (success) =>
            {
                if (success)
                {
                    PlayerData.purchasedAnyIAP = true;
                }
            });
        }

        if (this.loadLocalPlayerDataCallback != null)
        {
            this.loadLocalPlayerDataCallback(true);
            this.loadLocalPlayerDataCallback = null;
        }
    }

    /// <summary>
    /// Resets the player data locally and saves to disk
    /// </summary>
    public void ResetAndSavePlayerDataLocally()
    {
        PlayerData = new PlayerData();
        Singleton<SocialNetworkWrapper>.Instance.LogoutOfAllNetworks();
        PlayerData.didPlayTutorial = true;

        this.SavePlayerDataLocally();
    }

    /// <summary>
    /// The routine to load the local data sheet.
    /// </summary>
    /// <returns>A routine.</returns>
    private IEnumerator LoadLocalDataSheetRoutine()
    {
        //
        // Get the saved version of the datasheet.
        //

        yield return null;

        // Get the currently saved version of the data sheet
        string savedDataSheetVersionJSON = IOUtil.LoadText("datasheetVersion", parsedDataSheetSubPath);

        int savedSheetVersion = 0;
        if (!int.TryParse(savedDataSheetVersionJSON, out savedSheetVersion))
        {
            var versionOld = JsonUtility.FromJson<SavedDataSheetVersion>(savedDataSheetVersionJSON);
            if (versionOld != null)
            {
                savedSheetVersion = versionOld.SavedVersion;
            }
        }

        //
        // Get the raw datasheet version
        //

        int rawSheetVersion = 0;
        RawDataSheet rawDataSheet = null;

        // Load the raw copy of the datasheet
        ResourceRequest resourceLoad = Resources.LoadAsync("datasheet_initial", typeof(TextAsset));
        while (!resourceLoad.isDone)
        {
            yield return null;
        }

        try
        {
            var text = (resourceLoad.asset as TextAsset);
            rawDataSheet = JsonUtility.FromJson<RawDataSheet>(text.text);
            rawSheetVersion = rawDataSheet.SheetVersionValue;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            yield break;
        }

        //
        // Compare versions, parse the initial one, or the saved one!
        //

        yield return null;

        Debug.LogFormat("Doing local VersionCheck between raw ({0}) and saved ({1})", rawSheetVersion, savedSheetVersion);
        if (rawSheetVersion > savedSheetVersion)
        {
            this.ParseDataSheet(rawDataSheet);
            Debug.Log("Using raw datasheet instead of saved datasheet because it is more recent!");
        }
        else
        {
            yield return this.StartCoroutine(this.LoadParsedDataSheetRoutine());
        }

        if (DataSheet == null)
        {
            Debug.Log("Unable to find/load a parsed version of data sheet, loading initial data sheet.");
            this.ParseDataSheet(rawDataSheet);
        }

        if (this.loadLocalDataSheetCallback != null)
        {
            this.loadLocalDataSheetCallback(true);
            this.loadLocalDataSheetCallback = null;
        }

        yield return null;

        // Put task aside to update the datasheet when the timer is up
        if (DateTime.UtcNow > latestDataSheetVersionCheck.AddHours(1))
        {
            Singleton<GameController>.Instance.UpdateDataSheetIfOutOfDate();
        }

        yield return null;

        // Put task aside to update the campaign levels when the timer is up
        if (DateTime.UtcNow > latestCampaignLevelsVersionCheck.AddHours(1))
        {
            Singleton<GameController>.Instance.UpdateCampaignLevelsIfOutOfDate();
        }
    }

    /// <summary>
    /// Parses the data sheet and save to disk
    /// </summary>
    /// <param name="rawDataSheet">Raw format datasheet to parse</param>
    private void ParseDataSheet(RawDataSheet rawDataSheet)
    {
        DataSheet = new ParsedDataSheet(rawDataSheet);

        var success = this.SaveParsedDataSheetLocally();
        if (!success)
        {
            Debug.LogError("Error parsing data sheet!");
        }
    }

    /// <summary>
    /// Parses the data sheet text and save to disk
    /// </summary>
    /// <param name="rawJsonText">Json source of datasheet to parse</param>
    private void ParseDataSheet(string rawJsonText)
    {
        var rawDatasheetDownloaded = JsonUtility.FromJson<RawDataSheet>(rawJsonText);
        if (rawDatasheetDownloaded != null)
        {
            ParseDataSheet(rawDatasheetDownloaded);
        }
        else
        {
            Debug.LogError("Unable to load raw data sheet from json!");
        }
    }

    /// <summary>
    /// Loads and parses the data sheet file with name of <see cref="parsedDataSheetFileName"/>
    /// </summary>
    /// <returns>A routine</returns>
    private IEnumerator LoadParsedDataSheetRoutine()
    {
        string rawText = IOUtil.LoadText(parsedDataSheetFileName, parsedDataSheetSubPath);
        if (!string.IsNullOrEmpty(rawText))
        {
            ParsedDataSheet pData = null;
            try
            {
                pData = JsonUtility.FromJson<ParsedDataSheet>(rawText);
            }
            catch (Exception e)
            {
                Debug.LogError("Exception parsing local datasheet json. " + e.Message);
            }

            if (pData != null)
            {
                DataSheet = pData;
            }
            else
            {
                Debug.LogWarning("Failed to parse json");
            }
        }
        else
        {
            Debug.LogWarning("Failed to load text");
        }

        yield break;
    }

    /// <summary>
    /// Submits the data sheet to disk. 
    /// </summary>
    /// <returns>True on successful operation</returns>
    public bool SaveParsedDataSheetLocally()
    {
        if (DataSheet == null)
        {
            Debug.LogError("Parsed data sheet isn't loaded!");
            return false;
        }
        try
        {
            string rawJson = JsonUtility.ToJson(DataSheet);
            bool success = IOUtil.SaveText(rawJson, parsedDataSheetFileName, parsedDataSheetSubPath);
            if (success)
            {
                success = IOUtil.SaveText(DataSheet.versionNumber.ToString(), "datasheetVersion", parsedDataSheetSubPath);
            }
            return success;
        }
        catch (Exception e)
        {
            Debug.Log("Exception saving data sheet. " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Submits the player data to disk. 
    /// </summary>
    /// <returns>True on successful operation</returns>
    public bool SavePlayerDataLocally()
    {
        try
        {
            if (TutorialManager.TutorialState != TutorialState.NONE || TutorialManager.ShouldPlayTutorial)
            {
                return false;
            }

            string rawJson = JsonUtility.ToJson(PlayerData);
            bool success = IOUtil.SaveText(rawJson, playerDataLocalFileName, playerDataLocalSubPath);
            return success;
        }
        catch (Exception e)
        {
            Debug.Log("Exception saving player data locally. " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Request the online campaign levels version.
    /// </summary>
    public Coroutine RequestOnlineCampaignLevelsVersion(Action<int> callback)
    {
        this.onlineRequestCampaignLevelsVersionCallback = callback;
        return this.StartCoroutine(this.RequestOnlineCampaignLevelsVersionRoutine());
    }

    /// <summary>
    /// The routine to request the campaign levels version.
    /// </summary>
    private IEnumerator RequestOnlineCampaignLevelsVersionRoutine()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to get online campaign levels version, the user is not connected!");
            this.onlineCampaignLevelsVersion = -1;
        }
        else
        {
            StringRequest reqData = new StringRequest
            {
                data = Application.version
            };

            this.requestCampaignLevelsVersion = new WebRequest<IntResponse>("campaign/version", HttpRequestMethod.GET, reqData);
            while (!this.requestCampaignLevelsVersion.IsDone())
            {
                yield return null;
            }

            var response = this.requestCampaignLevelsVersion.GetResponse();
            if (response == null || !string.IsNullOrEmpty(response.Error) || response.content == null)
            {
                Debug.LogError("An error occurred getting the online campaign levels version!");
                this.onlineCampaignLevelsVersion = -1;
            }
            else
            {
                this.onlineCampaignLevelsVersion = response.content.data;
            }

            this.latestCampaignLevelsVersionCheck = DateTime.UtcNow;
        }

        if (this.onlineRequestCampaignLevelsVersionCallback != null)
        {
            this.onlineRequestCampaignLevelsVersionCallback(this.onlineCampaignLevelsVersion);
        }

        this.onlineRequestCampaignLevelsVersionCallback = null;
    }

    /// <summary>
    /// Requests download of online campaign levels.
    /// </summary>
    public Coroutine RequestOnlineCampaignLevelsDownload(Action<bool> callback)
    {
        this.onlineRequestCampaignLevelsDownloadCallback = callback;
        return this.StartCoroutine(this.RequestOnlineCampaignLevelsDownloadRoutine());
    }

    /// <summary>
    /// Routine to request download of online campaign levels.
    /// </summary>
    /// <returns>A routine.</returns>
    private IEnumerator RequestOnlineCampaignLevelsDownloadRoutine()
    {
        bool success = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to get online campaign levels, the user is not connected!");
        }
        else
        {
            StringRequest reqData = new StringRequest
            {
                data = Application.version
            };

            this.requestCampaignLevelsDownload = new WebRequest<StringResponse>("campaign/download", HttpRequestMethod.GET, reqData);
            while (!this.requestCampaignLevelsDownload.IsDone())
            {
                yield return null;
            }

            var response = this.requestCampaignLevelsDownload.GetResponse();
            if (response != null && string.IsNullOrEmpty(response.Error) && response.content != null && !string.IsNullOrEmpty(response.content.data))
            {
                Debug.Log("Downloaded online campaign levels, parsing...");
                this.SaveCampaignLevels(response.content.data);
                success = true;
            }
            else
            {
                Debug.LogError("An error occurred getting the online datasheet!");
            }
        }

        if (this.onlineRequestCampaignLevelsDownloadCallback != null)
        {
            this.onlineRequestCampaignLevelsDownloadCallback(success);
        }

        this.onlineRequestCampaignLevelsDownloadCallback = null;
    }

    /// <summary>
    /// Saves the campaign levels.
    /// </summary>
    /// <param name="json">Json to save.</param>
    private void SaveCampaignLevels(string json)
    {
        if (Application.isEditor)
        {
            Debug.Log("Not saving campaign levels in editor. You need to manually download them through the Uphill Rush menu item");
            return;
        }

        IOUtil.SaveText(json, "DownloadedCampaignLevels", "Campaign");
    }

    /// <summary>
    /// Requests the online data sheet version.
    /// </summary>
    public Coroutine RequestOnlineDataSheetVersion(Action<int> callback)
    {
        this.onlineRequestDataSheetVersionCallback = callback;
        return this.StartCoroutine(this.RequestOnlineDataSheetVersionRoutine());
    }

    /// <summary>
    /// Requests download of online datasheet.
    /// </summary>
    public Coroutine RequestOnlineDataSheetDownload(Action<bool> callback)
    {
        this.onlineRequestDataSheetDownloadCallback = callback;
        return this.StartCoroutine(this.RequestOnlineDataSheetDownloadRoutine());
    }

    /// <summary>
    /// Downloads the player data.
    /// </summary>
    public Coroutine DownloadPlayerData(Action<PlayerData> callback)
    {
        if (GameController.debugMessagesActive)
        {
            Debug.Log("DownloadPlayerData");
        }

        this.onlineRequestPlayerDataDownloadCallback = callback;
        return this.StartCoroutine(this.RequestDownloadPlayerDataRoutine());
    }

    /// <summary>
    /// Uploads the local player data.
    /// </summary>
    public Coroutine UploadPlayerData(Action<bool> callback)
    {
        this.onlineRequestPlayerDataUploadCallback = callback;
        return this.StartCoroutine(this.RequestUploadPlayerDataRoutine());
    }

    /// <summary>
    /// Routine to request the online data sheet version.
    /// </summary>
    /// <returns>A routine.</returns>
    private IEnumerator RequestOnlineDataSheetVersionRoutine()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to get online datasheet version, the user is not connected!");
            this.onlineDataSheetVersion = -1;
        }
        else
        {
            StringRequest reqData = new StringRequest
            {
                data = Application.version
            };

            this.requestDataSheetVersion = new WebRequest<IntResponse>("datasheet/version", HttpRequestMethod.GET, reqData);
            while (!this.requestDataSheetVersion.IsDone())
            {
                yield return null;
            }

            var response = this.requestDataSheetVersion.GetResponse();
            if (response == null || !string.IsNullOrEmpty(response.Error) || response.content == null)
            {
                Debug.LogError("An error occurred getting the online datasheet version!");
                this.onlineDataSheetVersion = -1;
            }
            else
            {
                this.onlineDataSheetVersion = response.content.data;
            }

            this.latestDataSheetVersionCheck = DateTime.UtcNow;
        }
        if (this.onlineRequestDataSheetVersionCallback != null)
        {
            this.onlineRequestDataSheetVersionCallback(this.onlineDataSheetVersion);
        }

        this.onlineRequestDataSheetVersionCallback = null;
    }

    /// <summary>
    /// Routine to request download of online datasheet.
    /// </summary>
    /// <returns>A routine.</returns>
    private IEnumerator RequestOnlineDataSheetDownloadRoutine()
    {
        bool success = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to get online datasheet, the user is not connected!");
        }
        else
        {
            DatasheetDownloadRequest reqData = new DatasheetDownloadRequest
            {
                AppVersion = Application.version,
                LanguageId = TSLocalization.Instance.CurrentLanguage.languageString
            };

            this.requestDataSheetDownload = new WebRequest<StringResponse>("datasheet/", HttpRequestMethod.POST, reqData);
            while (!this.requestDataSheetDownload.IsDone())
            {
                yield return null;
            }

            var response = this.requestDataSheetDownload.GetResponse();
            if (response != null && string.IsNullOrEmpty(response.Error) && response.content != null && !string.IsNullOrEmpty(response.content.data))
            {
                Debug.Log("Downloaded online data sheet, parsing...");
                this.ParseDataSheet(response.content.data);
                success = true;
            }
            else
            {
                Debug.LogError("An error occurred getting the online datasheet!");
            }
        }

        if (this.onlineRequestDataSheetDownloadCallback != null)
        {
            this.onlineRequestDataSheetDownloadCallback(success);
        }

        this.onlineRequestDataSheetDownloadCallback = null;
    }

    /// <summary>
    /// Routine to request download of the player data
    /// </summary>
    /// <returns>A routine</returns>
    private IEnumerator RequestDownloadPlayerDataRoutine()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to get online playerdata, the user is not connected!");

            if (this.onlineRequestPlayerDataDownloadCallback != null)
            {
                this.onlineRequestPlayerDataDownloadCallback(null);
            }

            this.onlineRequestPlayerDataDownloadCallback = null;
            yield break;
        }

        this.requestPlayerDataDownload = new WebRequest<StringResponse>("playerdata", HttpRequestMethod.GET, null, true);
        while (!this.requestPlayerDataDownload.IsDone())
        {
            yield return null;
        }

        var response = this.requestPlayerDataDownload.GetResponse();
        if (response != null && string.IsNullOrEmpty(response.Error) && response.content != null && !string.IsNullOrEmpty(response.content.data))
        {
            PlayerData serverPlayerData = null;
            try
            {
                serverPlayerData = JsonUtility.FromJson<PlayerData>(response.content.data);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to FromJson server player data." + e.Message);
            }

            if (serverPlayerData != null)
            {
                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Merging playerdata");
                }

                PlayerData mergedData = global::PlayerData.Merge(PlayerData, serverPlayerData);
                yield return this.LoadPlayerDataRoutine(mergedData);
                yield return null;
                GC.Collect();
                yield return null;
                this.SavePlayerDataLocally();
                yield return null;

                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Uploading merged playerdata");
                }

                yield return this.UploadPlayerData((success) =>
                {
                    if (GameController.debugMessagesActive)
                    {
                        Debug.Log("upload merged playerdata result = " + success);
                    }

                    if (this.onlineRequestPlayerDataDownloadCallback != null)
                    {
                        this.onlineRequestPlayerDataDownloadCallback(PlayerData);
                    }

                    this.onlineRequestPlayerDataDownloadCallback = null;
                });
            }
            else
            {
                if (this.onlineRequestPlayerDataDownloadCallback != null)
                {
                    this.onlineRequestPlayerDataDownloadCallback(null);
                }

                this.onlineRequestPlayerDataDownloadCallback = null;
            }
        }
        else if (response != null && response.Error == "no_data")
        {
            // The local data becomes the online copy, so no currency change is ahead of it any more.
            PlayerData.Currencies.currencyData.diffGoldSinceUpdate = 0;
            PlayerData.Currencies.currencyData.diffDiamondsSinceUpdate = 0;
            PlayerData.Currencies.currencyData.diffTicketsSinceUpdate = 0;
            this.SavePlayerDataLocally();
            yield return this.UploadPlayerData((success) =>
            {
                Debug.Log("upload merged playerdata result = " + success);

                if (this.onlineRequestPlayerDataDownloadCallback != null)
                {
                    this.onlineRequestPlayerDataDownloadCallback(PlayerData);
                }

                this.onlineRequestPlayerDataDownloadCallback = null;
            });
        }
        else
        {
            Debug.LogError("An error occurred downloading the playerdata!");

            if (this.onlineRequestPlayerDataDownloadCallback != null)
            {
                this.onlineRequestPlayerDataDownloadCallback(null);
            }

            this.onlineRequestPlayerDataDownloadCallback = null;
        }
    }

    /// <summary>
    /// Routine to request upload of the player data
    /// </summary>
    /// <returns>A routine</returns>
    private IEnumerator RequestUploadPlayerDataRoutine()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (this.onlineRequestPlayerDataUploadCallback != null)
            {
                this.onlineRequestPlayerDataUploadCallback(false);
            }

            this.onlineRequestPlayerDataUploadCallback = null;

            Debug.LogWarning("Unable to upload playerdata, the user is not connected!");
            yield break;
        }

        string PlayerDataJson = string.Empty;
        if (PlayerData != null)
        {
            PlayerDataJson = JsonUtility.ToJson(PlayerData);
        }

        PlayerDataUpdateRequest requestData = new PlayerDataUpdateRequest
        {
            json = PlayerDataJson
        };

        this.requestPlayerDataUpload = new WebRequest<BoolResponse>("playerdata/", HttpRequestMethod.POST, requestData, true);
        while (!this.requestPlayerDataUpload.IsDone())
        {
            yield return null;
        }

        var response = this.requestPlayerDataUpload.GetResponse();
        if (response != null && string.IsNullOrEmpty(response.Error) && response.content != null)
        {
            if (this.onlineRequestPlayerDataUploadCallback != null)
            {
                this.onlineRequestPlayerDataUploadCallback(response.content.data);
            }

            this.onlineRequestPlayerDataUploadCallback = null;
        }
        else
        {
            Debug.LogError("An error occurred uploading the playerdata!");

            if (this.onlineRequestPlayerDataUploadCallback != null)
            {
                this.onlineRequestPlayerDataUploadCallback(false);
            }

            this.onlineRequestPlayerDataUploadCallback = null;
        }
    }

    /// <summary>
    /// Debug function for forcing a re-download of the datasheet. Should only be called from the console.
    /// </summary>
    public void ConsoleCommand_ForceDownloadDataSheet()
    {
        Debug.Log("Re-downloading online datasheet...");
        this.RequestOnlineDataSheetDownload((success) => { });
    }
}

/*
 * Central singleton for startup, data refresh, saving, scene switching and game-mode setup. Awake
 * loads the local data sheet and then, inside that callback, the local player data. The static
 * DataSheet and PlayerData shortcuts read whatever DataManager holds at the moment. Online refresh
 * asks for a version number first and downloads only when the server's number is higher. Every
 * scene load goes through SwitchScenes, which picks the unload set from where the call came from;
 * OnSceneSwitched then starts the level or music for the scene that became active. Paid starts
 * check and deduct tickets before any scene change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Debug = UnityEngine.Debug;
using StringExt;
using Pribelor.Event.WebRequest.Response;

/// <summary>
/// Singleton supplies Instance, which Rewards and several reload paths call through.
/// </summary>
public class GameController : Singleton<GameController>
{

    #region Longterm
    public RewardManager rewardManager;
    #endregion


    #region Factories
    /// <summary>
    /// When true, IsLowEndDevice and OnLocalPlayerDataLoaded write extra log lines.
    /// </summary>
    public static bool debugMessagesActive = false;
    public static bool PreviewModeActive = false;
    #endregion

    #region Gameplay
    /// <summary>
    /// Set only by the Initialize...GameMode methods here. It picks the ticket-cost source, chooses
    /// between the endless and regular game scene, and decides whether LoadMainMenuScene sets
    /// navigation tokens.
    /// </summary>
    public GameMode GameMode;
    public enum WorldIndexes { None, World1, World2, World3 }
    public delegate void SkinReloadHandler();
    /// <summary>
    /// Start subscribes OnSkinShouldReload, and RaiseSkinReloadEvent fires it.
    /// </summary>
    public event SkinReloadHandler onSkinShouldReload;
    /// <summary>
    /// The show paths set this to true and the hide paths set it to false. When containers are
    /// missing, the flag keeps its old value until the waiting coroutine finds them.
    /// </summary>
    public bool IsShowingWorldMap { get; private set; } = false;

    public const ControlType CurrentControlType = ControlType.Touch;
    
    /// <summary>
    /// One-shot override: SetEndlessTrackData stores it, and GetPlayerSelectedEndlessTracks returns
    /// it once and clears it.
    /// </summary>
    private string[] currentEndlessTrackData;
    private bool applicationIsPaused;
    #endregion

    /// <summary>
    /// This is a pass-through, so it reflects DataManager's current data; code below checks it for
    /// null before relying on it.
    /// </summary>
    public static ParsedDataSheet DataSheet
    {
        get { return DataManager.DataSheet; }
    }

    public static PlayerData PlayerData
    {
        get { return DataManager.PlayerData; }
    }

    /// <summary>
    /// Goes through Instance, so it needs the singleton to exist.
    /// </summary>
    public static RewardManager Rewards
    {
        get { return Instance.rewardManager; }
    }

    /// <summary>
    /// SystemInfo.systemMemorySize is in megabytes and is re-read on every access. For example,
    /// 2048 gives true and 3072 gives false.
    /// </summary>
    public static bool IsLowEndDevice
    {
        get
        {
            int mem = SystemInfo.systemMemorySize;
            if (debugMessagesActive)
                Debug.Log(">> memsize = " + mem);
            return mem <= 2048;
        }
    }


    #region CTOR & Base methods

    private void Awake()
    {
        // Caps rendering at 60 frames per second. globalMaximumLOD 100 keeps shaders to subshaders
        // with LOD 100 or lower.
        Application.targetFrameRate = 60;
        Shader.globalMaximumLOD = 100;
        // Player data is loaded inside the data-sheet callback because OnLocalPlayerDataLoaded
        // reads DataSheet.Settings. It runs even when the data-sheet load reports failure.
        DataManager.Instance.LoadLocalDataSheet(delegate (bool succes) 
        {
            if (succes)
            {
                Debug.Log("local datasheet is loaded");
            }
            DataManager.Instance.LoadLocalPlayerData(OnLocalPlayerDataLoaded);
        });

        // Called after the loads are requested, so the seed does not wait for them.
        ResetRandomSeed();
    }



    private void Start()
    {
        // Subscribing here, not in Awake, means a raise before Start reaches no handler from this
        // object.
        onSkinShouldReload += OnSkinShouldReload;
    }

    private void Update()
    {
        SpilWalletUtil.LogQueues();

        // Uses unscaled time so the value keeps advancing while timeScale is 0. At 10 seconds the
        // vector is (0.5, 10, 20, 30).
        Shader.SetGlobalVector(UphillRushHash.SHADER_REALTIME, new Vector4(0.05f, 1, 2, 3) * Time.unscaledTime);
    }

    public void TestServerCall(string subUrlPath)
    {
        StartCoroutine(ServerCallRoutine(subUrlPath));
    }

    /// <summary>
    /// Polls the GET request once per frame until it is done, then logs the content only if both
    /// the response and its content are non-null.
    /// </summary>
    private IEnumerator ServerCallRoutine(string subUrlPath)
    {
        WebRequest<BoolResponse> webRequest = new WebRequest<BoolResponse>(subUrlPath, HttpRequestMethod.GET, null, false);
        while(!webRequest.IsDone())
        {
            yield return null;
        }

        WebResponse<BoolResponse> response  = webRequest.GetResponse();
        if(response != null && response.content != null)
        {
            Debug.Log(response.content);
        }
    }
    
    #endregion

    #region Public methods

    /// <summary>
    /// Runs after the stored version has already been updated. It resets the rate-app state,
    /// restarts time-limited offers and forgets the offers bought under the previous version.
    /// </summary>
    private void OnUserHasNewGameVersion()
    {
        DataSheet.CooldownTimes.ResetRateAppState();
        DataSheet.CooldownTimes.StartTimeLimitedOffers(false, false);

        PlayerData.lastBoughtOffersPerGameVersion.Clear();
    }

    public void CheckIfUserHasNewGameVersion()
    {
        string gameVersion = PlayerData.starterPackGameVersion;

        // Any difference in the version string counts, including a downgrade. The new version is
        // stored before the reset so the reset happens once per change.
        if(gameVersion != Application.version)
        {
            PlayerData.starterPackGameVersion = Application.version;
            OnUserHasNewGameVersion();
        }
    }

    public void UpdateDataSheetIfOutOfDate()
    {
        // Skipped without a local sheet, because the callback compares against its versionNumber.
        if(DataSheet != null)
        {
            DataManager.Instance.RequestOnlineDataSheetVersion(OnDataSheetVersionRetrieved);
        }
    }

    private void OnDataSheetVersionRetrieved(int onlineVersion)
    {
        // Downloads only on a strictly higher number; an equal or lower number does nothing.
        if(onlineVersion > DataSheet.versionNumber)
        {
            DataManager.Instance.RequestOnlineDataSheetDownload(OnOnlineDataSheetLoaded);
        }
    }

    private void OnOnlineDataSheetLoaded(bool success)
    {
        if(success)
        {
            Debug.Log("online datasheet is loaded");
        }
    }


    public void UpdateCampaignLevelsIfOutOfDate()
    {
        // Guarded on DataSheet, while the callback separately checks PlayerData and DataManager
        // before comparing.
        if(DataSheet != null)
        {
            DataManager.Instance.RequestOnlineCampaignLevelsVersion(OnCampaignLevelsVersionRetrieved);
        }
    }

    private void OnCampaignLevelsVersionRetrieved(int onlineVersion)
    {
        if(PlayerData == null || DataManager.Instance == null)
            return;
        // Compared with the version recorded in player data, not in the data sheet.
        if(onlineVersion > PlayerData.loadedCampaignLevelsVersion)
        {
            DataManager.Instance.RequestOnlineCampaignLevelsDownload(OnOnlineCampaignLevelsLoaded);
        }
    }

    private void OnOnlineCampaignLevelsLoaded(bool success)
    {
        if(success)
        {
            Debug.Log("online campaign levels are downloaded");
        }
    }

    private void OnLocalPlayerDataLoaded(bool success)
    {
        if(success)
        {
            if(debugMessagesActive)
                Debug.Log("local playerdata is loaded");
            CheckIfUserHasNewGameVersion();

            // TryParse overwrites this value, and the block below runs only on a successful parse,
            // so a missing or non-numeric setting leaves canShowAds unchanged.
            int levelToCheck = 4;
            string levelString = DataSheet.Settings.Get("ads_unlock_on_level_complete");
            if (!string.IsNullOrEmpty(levelString) && int.TryParse(levelString, out levelToCheck))
            {
                // The level after the configured one is checked. A setting of "4" tests whether
                // level 5 is unlocked on the world map. This path only ever turns canShowAds on.
                levelToCheck += 1;
                if (!PlayerData.canShowAds && PlayerData.WorldmapUnlocks.GetIsUnlocked(levelToCheck))
                {
                    PlayerData.canShowAds = true;
                }
            }
        }
        else
        {
            Debug.Log("unable to load local playerdata");
        }
    }



    public void SavePlayerData(bool saveOnline = false, Action<bool> callback = null)
    {
        // Saving is refused, with false reported, while a tutorial is running or pending. Callers
        // such as LoadGameEditorScene and InitializeDailyChallengeGameMode therefore save nothing
        // in that state.
        if (TutorialManager.TutorialState != TutorialState.NONE || TutorialManager.ShouldPlayTutorial)
        {
            if (callback != null) callback(false);
            return;
        }

        //Progress achieving tutorial achievement
        if (PlayerData != null)
        {
            if (PlayerData.didPlayTutorial)
                AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_TutorialComplete, 100, false);
        }

        // A failed local save stops here; the online step is never attempted.
        bool saveLocalSucces = DataManager.Instance.SavePlayerDataLocally();

        if(!saveLocalSucces)
        {
            if(callback != null)
                callback(false);
            return;
        }
        bool hasLogin = !string.IsNullOrEmpty(PlayerData.LoginToken);

        // Without saveOnline or a login token, success is reported right after the local save.
        if(!saveOnline || !hasLogin)
        {
            if(callback != null)
                callback(true);
        }
        else if(hasLogin)
        {
            // The online branch calls DownloadPlayerData and reports true when it yields a
            // non-null result.
            DataManager.Instance.DownloadPlayerData(delegate(PlayerData result) 
            {
                if(callback != null)
                    callback(result != null);
            });
        }
    }

    
    public void ResetPlayerData()
    {
        // Resets and saves local data first, then reruns the same sheet-then-player-data load
        // chain as Awake.
        DataManager.Instance.ResetAndSavePlayerDataLocally();

        DataManager.Instance.LoadLocalDataSheet(delegate (bool succes) 
        {
            if(succes)
            {
                Debug.Log("local datasheet is loaded");
            }
            DataManager.Instance.LoadLocalPlayerData(OnLocalPlayerDataLoaded);
        });

        PlayerData.navigateToToken = NavigateToType.None;

        // When MainMenu is already active, it is reloaded as coming from the menu so the menu
        // unload set is used.
        if (TSSceneManager.IsActiveScene("MainMenu"))
        {
            Instance.LoadMainMenuScene(true, true, false);
        }
        else
        {
            Instance.LoadMainMenuScene(false, true, false);
        }
    }

    public void ResetTimeScale()
    {
        Time.timeScale = 1f;
        // 0.01 seconds gives 100 physics steps per second of game time.
        Time.fixedDeltaTime = 0.01f;
    }
    
    /// <summary>
    /// Returns the Coroutine so callers can yield until the reset request finishes.
    /// </summary>
    public Coroutine ResetServerPlayerData()
    {
        return StartCoroutine(ResetServerPlayerDataRoutine());
    }

    private IEnumerator ResetServerPlayerDataRoutine()
    {
        // When offline, a warning is logged and no request is sent.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to reset playerdata, the user is not connected!");
            yield break;
        }

        PlayerDataUpdateRequest requestData = new PlayerDataUpdateRequest();

        // Posts a freshly constructed PlayerDataUpdateRequest. Success is judged only by an empty
        // Error on the response.
        WebRequest<BoolResponse> request = new WebRequest<BoolResponse>("playerdata/", HttpRequestMethod.POST, requestData, true);
        
        while (!request.IsDone())
        {
            yield return null;
        }
        
        WebResponse<BoolResponse> response  = request.GetResponse();

        if (string.IsNullOrEmpty(response.Error))
        {
            Debug.Log("Succesfully reset SaveData on server");
        }
        else
        {
            Debug.Log("Something went wrong resetting SaveData on server");
        }
    }


    public void ShowWorldmapView()
    {
        
        // All five containers must be found by name; if any is missing, the whole change is
        // deferred to the waiting coroutine.
        GameObject world1Container = SceneContainerObject.GetReference("Level_selection_world1");
        GameObject world2Container = SceneContainerObject.GetReference("Level_selection_world2");
        GameObject world3Container = SceneContainerObject.GetReference("Level_selection_world3");
        GameObject worldContainer = SceneContainerObject.GetReference("Level_selection");
        GameObject characterRideMenuContainer = SceneContainerObject.GetReference("CharacterRideInMenu");
        if(worldContainer == null || 
            world1Container == null || 
            world2Container == null || 
            world3Container == null || 
            characterRideMenuContainer == null)
        {
            StartCoroutine(ShowWorldWaitForContainerRoutine());
            return;
        }
        world1Container.SetActive(true);
        world2Container.SetActive(true);
        world3Container.SetActive(true);
        worldContainer.SetActive(true);
        
        characterRideMenuContainer.SetActive(false);
        IsShowingWorldMap = true;
    }


    private IEnumerator ShowWorldWaitForContainerRoutine()
    {
        // Waits one frame before the first lookup.
        yield return null;
        GameObject world1Container = null;
        GameObject world2Container = null;
        GameObject world3Container = null;
        GameObject worldContainer = null;
        GameObject characterRideMenuContainer = null;
        // There is no timeout, so this loops as long as any container is missing. The wait comes
        // after each lookup, so even when everything is found on the first pass the change applies
        // 0.2 seconds later. Nothing cancels an earlier routine, so a show and a hide issued while
        // containers are missing both apply, in the order they finish.
        while(worldContainer == null || 
            world1Container == null || 
            world2Container == null || 
            world3Container == null || 
            characterRideMenuContainer == null)
        {
            world1Container = SceneContainerObject.GetReference("Level_selection_world1");
            world2Container = SceneContainerObject.GetReference("Level_selection_world2");
            world3Container = SceneContainerObject.GetReference("Level_selection_world3");
            worldContainer = SceneContainerObject.GetReference("Level_selection");
            characterRideMenuContainer = SceneContainerObject.GetReference("CharacterRideInMenu");
            yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);
        }
        world1Container.SetActive(true);
        world2Container.SetActive(true);
        world3Container.SetActive(true);
        worldContainer.SetActive(true);
        characterRideMenuContainer.SetActive(false);
        IsShowingWorldMap = true;
    }

    public bool CanHideOrShowWorldMapView()
    {
        GameObject world1Container = SceneContainerObject.GetReference("Level_selection_world1");
        GameObject world2Container = SceneContainerObject.GetReference("Level_selection_world2");
        GameObject world3Container = SceneContainerObject.GetReference("Level_selection_world3");
        GameObject worldContainer = SceneContainerObject.GetReference("Level_selection");
        GameObject characterRideMenuContainer = SceneContainerObject.GetReference("CharacterRideInMenu");
        // A UnityEngine.Object converts to false when it is null or destroyed.
        return world1Container && world2Container && world3Container &&
            worldContainer && characterRideMenuContainer;
    }
    
    public void HideWorldmapView()
    {
        GameObject world1Container = SceneContainerObject.GetReference("Level_selection_world1");
        GameObject world2Container = SceneContainerObject.GetReference("Level_selection_world2");
        GameObject world3Container = SceneContainerObject.GetReference("Level_selection_world3");
        GameObject worldContainer = SceneContainerObject.GetReference("Level_selection");
        GameObject characterRideMenuContainer = SceneContainerObject.GetReference("CharacterRideInMenu");
        if(worldContainer == null || 
            world1Container == null || 
            world2Container == null || 
            world3Container == null || 
            characterRideMenuContainer == null)
        {
            StartCoroutine(HideWorldWaitForContainerRoutine());
            return;
        }
        world1Container.SetActive(false);
        world2Container.SetActive(false);
        world3Container.SetActive(false);
        worldContainer.SetActive(false);
        characterRideMenuContainer.SetActive(true);
        IsShowingWorldMap = false;
    }

    /// <summary>
    /// Mirrors the show routine but starts looking on its first frame, without the initial
    /// one-frame wait.
    /// </summary>
    private IEnumerator HideWorldWaitForContainerRoutine()
    {
        GameObject world1Container = null;
        GameObject world2Container = null;
        GameObject world3Container = null;
        GameObject worldContainer = null;
        GameObject characterRideMenuContainer = null;
        while(worldContainer == null || 
            world1Container == null || 
            world2Container == null || 
            world3Container == null || 
            characterRideMenuContainer == null)
        {
            world1Container = SceneContainerObject.GetReference("Level_selection_world1");
            world2Container = SceneContainerObject.GetReference("Level_selection_world2");
            world3Container = SceneContainerObject.GetReference("Level_selection_world3");
            worldContainer = SceneContainerObject.GetReference("Level_selection");
            characterRideMenuContainer = SceneContainerObject.GetReference("CharacterRideInMenu");
            yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);
        }
        world1Container.SetActive(false);
        world2Container.SetActive(false);
        world3Container.SetActive(false);
        worldContainer.SetActive(false);
        characterRideMenuContainer.SetActive(true);
        IsShowingWorldMap = false;
    }
    public void LoadMainMenuScene(bool fromMainMenu = false, bool showLoadingPopup = true, bool shouldShowAd = false)
    {
        // Restores normal time before leaving, in case the game was paused or slowed.
        ResetTimeScale();
        string time = PlayerData.TryOuts.CurrentTryingOutIdentifier;
        // In Normal mode, an active try-out sends the menu to the world map and then to character
        // or ride selection, chosen by the "CH_" or "RI_" prefix. Other prefixes set nothing.
        if (!string.IsNullOrEmpty(time) && this.GameMode == GameMode.Normal)
        {
            bool isCharacter = !string.IsNullOrEmpty(time) && time.StartsWithFast("CH_");
            bool isRide = !string.IsNullOrEmpty(time) && time.StartsWithFast("RI_");
            if (isCharacter)
            {
                PlayerData.navigateToToken = NavigateToType.Worldmap;
                PlayerData.navigateToTokenTwo = NavigateToType.Select_Character;
            }
            else if (isRide)
            {
                PlayerData.navigateToToken = NavigateToType.Worldmap;
                PlayerData.navigateToTokenTwo = NavigateToType.Select_Ride;
            }
        }
        else
        {
            if (TutorialManager.TutorialState == TutorialState.NONE)
            {
                // The ad event fires only outside the tutorial, when the caller asks, the sheet
                // setting is on, ads are allowed and no purchase was made. It is sent as
                // TrackPlayerDiesEvent with "-1".
                if (!DataSheet.Settings.GetBool("show_ad_when_returning_to_menu"))
                    shouldShowAd = false;
                if (shouldShowAd && (bool)PlayerData.canShowAds && !PlayerData.purchasedAnyIAP)
                    SpilEvents.TrackPlayerDiesEvent("-1");
            }
        }

        string[] scenesToLoad = new [] { "MainMenu" };
        SwitchScenes(scenesToLoad, fromMainMenu, showLoadingPopup);

        // These static flags are set after the switch is requested, so menu controllers can play
        // the transition and the daily login once the scene runs.
        PlayerStatsViewController.CanPlayTransition = true;
        MainMenuViewController.CanShowDailyLogin = true;

        SpilEvents.SendCustomEvent("transitionToMenu");
    }

    public void LoadGameScene(bool fromMainMenu, bool showLoadingPopup)
    {
        if (TutorialManager.TutorialState == TutorialState.NONE)
        {
            // Always tracked as Normal, whatever GameMode holds.
            SpilEvents.TrackLevelStartEvent(GameMode.Normal);
        }
		string[] scenesToLoad = new [] { "GameTest" };
		SwitchScenes(scenesToLoad, fromMainMenu, showLoadingPopup);

        var properties = new Dictionary<string, string> { { "type", "Normal" } };
        SpilEvents.SendCustomEvent("transitionToGame", properties, true);
    }
    
    public void LoadEndlessScene(bool fromMainMenu, bool showLoadingPopup)
    {
        if (TutorialManager.TutorialState == TutorialState.NONE)
        {
            // Tracked with the current GameMode, which is Multiplayer or DailyChallenge on the
            // StartCampaignGameInternal path.
            SpilEvents.TrackLevelStartEvent(GameMode);
        }

        string[] scenesToLoad = new[] { "GameEndless" };
        SwitchScenes(scenesToLoad, fromMainMenu, showLoadingPopup);

        var properties = new Dictionary<string, string> { { "type", "Endless" } };
        SpilEvents.SendCustomEvent("transitionToGame", properties, true);
    }
    
    /**
     * loadUserCreatedScene
     * Loads the gamescene that plays built-in user created tracks
     * @param
     *          bool fromMainMenu - Does it load the scene from the menu its scene or is it already in the game scene
     */
    public void LoadUserCreatedScene(Action notEnoughTicketsCallback, bool fromMainMenu, bool showLoadingPopup, bool showAd,
        bool costsTickets)
    {
        // The cost is a fixed single ticket. The balance is checked before anything is deducted;
        // on shortage only the callback runs and no scene loads.
        if (costsTickets)
        {
            const int ticketCost = 1;
            ObscuredBool hasEnough = PlayerData.Currencies.HasEnoughTicketsForValue(ticketCost);
            if (!hasEnough)
            {
                notEnoughTicketsCallback?.Invoke();
                return;
            }
            PlayerData.Currencies.AddTickets(-ticketCost, "Start User Created Game", "Menu");
            SpilWalletUtil.SendWalletEvent("Start User Created Game");
        } 
        
        if (TutorialManager.TutorialState == TutorialState.NONE)
        {
            SpilEvents.TrackLevelStartEvent(GameMode.UserCreated);
            // Only showAd is adjusted here; it does not reach SwitchScenes.
            if (!PlayerData.canShowAds)
                showAd = false;
        }

        string[] scenesToLoad = new[] { "GameUserCreated" };
        SwitchScenes(scenesToLoad, fromMainMenu, showLoadingPopup);
        
        var properties = new Dictionary<string, string> { { "type", "UserCreated" } };
        SpilEvents.SendCustomEvent("transitionToGame", properties, true);
    }

    /**
     * loadGameEditorScene
     * Loads the scene that lets users create their own tracks
     * @param
     *          bool fromMainMenu - Does it load the scene from the menu its scene or is it already in the game scene
     */
    public void LoadGameEditorScene(Action notEnoughTicketsCallback, bool fromMainMenu, bool showLoadingPopup, bool costsTickets)
    {
        if (costsTickets)
        {
            const int ticketCost = 1;
            ObscuredBool hasEnough = PlayerData.Currencies.HasEnoughTicketsForValue(ticketCost);
            if (!hasEnough)
            {
                notEnoughTicketsCallback?.Invoke();
                return;
            }
            PlayerData.Currencies.AddTickets(-ticketCost, "Start User Created Game", "Menu");
            SpilWalletUtil.SendWalletEvent("Start User Created Game");
        }

        // The save is refused during a tutorial, so the editor can open without saving.
        Instance.SavePlayerData();
        string[] scenesToLoad = new[] { "LevelEditor" };
        SwitchScenes(scenesToLoad, fromMainMenu, showLoadingPopup);
        
        var properties = new Dictionary<string, string> { { "type", "LevelEditor" } };
        SpilEvents.SendCustomEvent("transitionToGame", properties, true);
    }
    
    #endregion

    #region Private methods

    private void SwitchScenes(string[] loadScenes, bool fromMainMenu, bool showLoadingPopup)
    {
        string[] unloadScenes;
        // A call from the main menu unloads the menu scene set; otherwise it unloads the game
        // scene set.
        if (fromMainMenu)
        {
            unloadScenes = Constants.MENU_SCENE_UNLOADS;
        }
        else
        {
            unloadScenes = Constants.GAME_SCENE_UNLOADS;
        }
        
        // Music fades over 0.5 seconds only if an AudioController already exists, which avoids
        // creating one just to stop it.
        if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            AudioController.StopMusic(0.5f);
        TSSceneManager.SwitchScenes(unloadScenes,loadScenes, showLoadingPopup, OnSceneSwitched);
    }
    
    private void OnSceneSwitched(string activeSceneName)
    {
        // GameTest starts with true, while endless and user-created scenes start with false.
        // LevelEditor and any other scene get no start call.
        if(activeSceneName == "GameTest")
        {
            LevelManager.Instance.StartGame(true);
        }
        else if(activeSceneName == "GameEndless" || activeSceneName == "GameUserCreated")
        {
            LevelManager.Instance.StartGame(false);
        }
        else if(activeSceneName == "MainMenu")
        {
            AudioController.PlayMusic("music_MainTheme");
        }
    }

    #endregion



    #region Getters & Setters

    public string GetPlayerSelectedTrackResourceName()
    {
        // World 2, level 5 gives "Level_2_5".
        return "Level_" + DataManager.PlayerData.selectedWorldIndex + "_" + DataManager.PlayerData.selectedLevelIndex;
    }

    /// <summary>
    /// Replaced on every load, so it only ever holds the one level just built.
    /// </summary>
    Dictionary<ObscuredInt, string[]> loadedEndlessLevels = new Dictionary<ObscuredInt, string[]>();

    public string[] GetPlayerSelectedEndlessTracks()
    {
        if (currentEndlessTrackData != null)
        {
            var data = currentEndlessTrackData;
            currentEndlessTrackData = null;
            return data;
        }

        ObscuredInt levelIndex = DataManager.PlayerData.selectedLevelIndex;
        // Loads the asset for the selected level and falls back to level 0 when that asset does
        // not exist.
        loadedEndlessLevels = new Dictionary<ObscuredInt, string[]>();
        var tsTrackdata = Resources.Load<SOEndlessLevelTracks>("Track Data/Endless/Endless_Level_" + levelIndex);
        if(tsTrackdata == null)
        {
            tsTrackdata = Resources.Load<SOEndlessLevelTracks>("Track Data/Endless/Endless_Level_0");
        }
        // Ten tracks are drawn in random order. The asset is released right after, and only the
        // string array is kept.
        string[] tracks = tsTrackdata.GetPoolsTracksInRandomOrder(10);
        loadedEndlessLevels.Add(levelIndex, tracks);
        Resources.UnloadAsset(tsTrackdata);

        return loadedEndlessLevels[levelIndex];
    }

    /// <summary>
    /// Seed state is static, so it survives scene changes and is shared by all callers.
    /// </summary>
    private static int cachedRandomSeed = -1;
    private static bool didCacheRandomSeed = false;
    public static void ResetRandomSeed()
    {
        if (!didCacheRandomSeed)
        {
            // The seed is captured once per run from the current millisecond, giving a value from
            // 0 to 999. If it was 437, every later call reinitialises Random with 437 and replays
            // the same sequence.
            cachedRandomSeed = DateTime.Now.Millisecond;
            didCacheRandomSeed = true;
        }
        UnityEngine.Random.InitState(cachedRandomSeed);
    }
    #endregion

    #region Rating

    public void RateCurrentLevel(bool IsRatedUp)
    {
        // Without internet a popup is shown and no request starts.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupUtil.Show("error_nointernet", true, null);
            return;
        }

        // The player's selected local track name is sent as the level code.
        string levelCode = DataManager.PlayerData.selectedLocalTrackName;
        StartCoroutine(RateLevelRoutine(IsRatedUp, levelCode));
    }

    private IEnumerator RateLevelRoutine(bool isRatedUp, string code)
    {
        RateLevelRequest reqData = new RateLevelRequest{UCLKey = code, IsRatedUp = isRatedUp};

        WebRequest<BoolResponse> request = new WebRequest<BoolResponse>("ucl/rate", HttpRequestMethod.POST, reqData, true);
        
        while (!request.IsDone())
        {
            yield return null;
        }
        
        WebResponse<BoolResponse> response  = request.GetResponse();

        // There are three outcomes: a transport error, a server answer of false, or true. Only
        // true sends the rating event.
        if (!string.IsNullOrEmpty(response.Error))
        {
            Debug.LogError("Failed to rate: " + response.Error);
        }
        else if (response.content.data)
        {
            Debug.Log("Rate success");
            SpilEvents.TrackUCLRateEvent(isRatedUp);
        }
        else
        {
            Debug.Log("Rate failed");
        }
    }

    #endregion




    #region GAMEMODE

    public void InitializeNormalGameMode()
    {
        GameMode = GameMode.Normal;
    }

    public void InitializeUserCreatedGameMode()
    {
        GameMode = GameMode.UserCreated;
    }

    public void InitializeMultiplayerGameMode()
    {
        GameMode = GameMode.Multiplayer;
    }


    public void InitializeDailyChallengeGameMode()
    {
        GameMode = GameMode.DailyChallenge;

        // Each daily-challenge start counts one race toward today's total, then tries to save,
        // which a tutorial can block.
        DataManager.PlayerData.NumberOfTimesDailyChallengeRacedToday++;

        SavePlayerData();
    }


    public bool IsEndlessMode()
    {
        // Only Multiplayer and DailyChallenge use the endless scene; Normal and UserCreated do
        // not.
        return GameMode == GameMode.Multiplayer || GameMode == GameMode.DailyChallenge;
    }

    public void StartCampaignGameFromMenu(Action notEnoughTicketsCallback, bool costsTickets)
    {
        // The two entry points differ only in the fromMenu flag, which picks the unload set in
        // SwitchScenes.
        StartCampaignGameInternal(notEnoughTicketsCallback, costsTickets, true);
    }
    
    public void StartCampaignGameFromGame(Action notEnoughTicketsCallback, bool costsTickets)
    {
        StartCampaignGameInternal(notEnoughTicketsCallback, costsTickets, false);
    }

    private void StartCampaignGameInternal(Action notEnoughTicketsCallback, bool costsTickets, bool fromMenu)
    {
        int playerLevel = PlayerData.Experience.PlayerLevel;

        if (costsTickets)
        {
            int ticketCost = 0;
            // Multiplayer uses a fixed cost from the general table; every other mode uses the cost
            // of the selected level.
            if (GameMode == GameMode.Multiplayer)
            {
                ticketCost = DataSheet.General.GetTicketCostByIdentifier("multiplayer_level");
            }
            else
            {
                ticketCost = DataSheet.Levels.GetTicketsToPlayById(DataManager.PlayerData.selectedLevelIndex);
            }

            ObscuredBool hasEnough = PlayerData.Currencies.HasEnoughTicketsForValue(ticketCost);
            if (!hasEnough)
            {
                notEnoughTicketsCallback?.Invoke();
                return;
            }
            
            // The deduction happens before the start sound and scene load, so a later failure does
            // not refund it.
            PlayerData.Currencies.AddTickets(-ticketCost, "Start Normal Game", "Menu");
            SpilWalletUtil.SendWalletEvent("Start Normal Game");
        }

        AudioController.Play("sfx_gui_levelstart", AudioListenerUtil.Get().transform);

        // If the tutorial is waiting on step 13, that step's prompt is hidden as the level starts.
        if (TutorialManager.TutorialState == TutorialState.STEP_13)
        {
            Singleton<TutorialManager>.Instance.HideStep("step_13");
        }

        FabricEvents.LogStartedLevelFromMenu(GameMode);

        if (IsEndlessMode())
        {
            LoadEndlessScene(fromMenu, true);
        }
        else
        {
            LoadGameScene(fromMenu, true);
        }
    }
    
    private void OnSkinShouldReload()
    {
        // Skins reload only in LaunchScene or MainMenu, and only after both data sets are loaded.
        // The player is re-initialised from the main selected character and ride skins when a
        // player reference exists.
        if(TSSceneManager.IsActiveScene("LaunchScene") || TSSceneManager.IsActiveScene("MainMenu"))
        {
            if(GameController.DataSheet == null || GameController.PlayerData == null)
                return;
            string characterIdentifier = GameController.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            string rideIdentifier = GameController.PlayerData.RideSkinSelections.mainSelectedSkin.identifier;

            if(Player.PlayerReference != null)
                Player.PlayerReference.InitByIds(characterIdentifier, rideIdentifier);
        }
    }

    public void RaiseSkinReloadEvent()
    {
        // Checked because the event has no subscribers before Start.
        if(onSkinShouldReload != null)
            onSkinShouldReload();
    }
    
    #endregion

    public void SetEndlessTrackData(string[] trackData)
    {
        // The next GetPlayerSelectedEndlessTracks call returns this array once instead of loading
        // from resources.
        currentEndlessTrackData = trackData;
    }
}

/*
 * Runs one play session of a track inside a game scene: it picks the tracks to load from the game
 * mode and how the scene was entered, loads them, spawns the player (plus a ghost replaying cached
 * recording bytes when allowed), and drives countdown, play, pause, game over and win. Awake
 * registers with the scene initializer and InitializeRoutine later calls Complete with the same
 * identifier, so scene setup waits until tracks, lives and the player are ready. During play, the
 * public callbacks take checkpoint, pickup, stunt, obstacle and powerup events and pass them to
 * the ScoreManager and the HUD controller. ResetGame respawns for retries, while OnWinGameRoutine
 * and OnGameOver end a run, pay rewards, save player data and show results. PhysicalPlayer,
 * gameHUDViewController and MainCamera are never assigned in this class, so other code must set
 * them before the methods that dereference them run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Scripts;
using Pribelor.Event.WebRequest.Response;

/// <summary>
/// One instance per scene, exposed through the singleton base. SetInstance runs first in Awake, so
/// Instance exists even in menu scenes where the rest of the setup is skipped.
/// </summary>
public class LevelManager : SingleSceneSingleton<LevelManager>
{
	/// <summary>
	/// Key shared by sceneInitializer.WaitForCompletion in Awake and sceneInitializer.Complete at
	/// the end of InitializeRoutine. Both calls must use the same string, or scene setup never sees
	/// this manager as finished.
	/// </summary>
	public const string LevelManagerIdentifier = "LevelManager";

    [Header("Start from Scene Track")]
    public GameMode CurrentLevelType;
    /// <summary>
    /// These inspector values are only the defaults for a scene started directly. Start overwrites
    /// TrackNames and TrackFileLocation in most modes, and it forces InternalFolder for every mode
    /// except the level editor and user-created tracks.
    /// </summary>
    public TrackFileLocation TrackFileLocation;
    /// <summary>
    /// If this is null, Awake and Start return early and no track is loaded. If any entry equals
    /// "Menu", IsInMenuScene treats the scene as a menu and skips gameplay setup.
    /// </summary>
    public string[] TrackNames;
	/// <summary>
	/// Used only when the game scene was not entered from another scene and the mode is neither the
	/// editor nor user-created. Start then asks it for 10 tracks in random order.
	/// </summary>
	public SOEndlessLevelTracks testOnlyEndlessTracks;

	[Header("LevelManager")]
	public Player PlayerPrefab;
	public GhostPlayer GhostPlayerPrefab;
	[SerializeField]
	SceneInitializer sceneInitializer = null;

    // level editor
    public bool IsLevelEditor = false;
    /// <summary>
    /// Set true when StartGame spawns a test player in the editor, and set false again in
    /// GoToLevelEditor. While it is false, ResetGameRoutine starts nothing in the editor, and
    /// GoToLevelEditor does nothing at all.
    /// </summary>
    public bool IsLevelEditorTesting
    {
        get;
        private set;
    }
    public PreviewModeHandler PreviewModeHandler;

	// score manager
	public ScoreManager scoreManager;

    /// <summary>
    /// ResetGame increases this only when it is told to count the retry. Every other reset sets it
    /// back to 0, so the value is the number of retries in a row since the last uncounted reset.
    /// </summary>
    public int Retries {
        get;
        private set;
    }

    public int WorldIndex = -1;

    [HideInInspector]
	[System.NonSerialized]
	public PhysicalPlayer PhysicalPlayer;
    [HideInInspector]
	[System.NonSerialized]
	public GhostPlayer GhostPlayer;
	[HideInInspector]
	[System.NonSerialized]
	public GameHUDViewController gameHUDViewController;
    [HideInInspector]
	[System.NonSerialized]
	public MainCamera MainCamera;
	[HideInInspector]
	[System.NonSerialized]
	public GameState GameState = GameState.Paused;

    [HideInInspector]
    [System.NonSerialized]
    public string currentCheckpointIdentifier = null;
    
    [HideInInspector]
    [System.NonSerialized]
    public List<string> endlessCheckpointIdentifiersReached = new List<string>();

	/// <summary>
	/// Invoked from StartGame with the current coin-doubler state, and only when at least one
	/// handler is subscribed.
	/// </summary>
	public System.Action<bool> onCoinMaterialsUpdate;

    /// <summary>
    /// Set to -1 before the first distance is sent, so the first RegisterNewDistance call in a
    /// session receives -1 as the previous distance.
    /// </summary>
    private float previousFurthestDistance = -1f;
    public ObscuredLong CurrentScore {
        get {
            return scoreManager.NormalScore;
        }
    }
    public float GameTime {
		get { return scoreManager == null ? 0f : scoreManager.GameTime; }
	}
	public float FurthestDistance {
		get { return PhysicalPlayer == null ? 0f : PhysicalPlayer.FurthestDistance; }
	}

	/// <summary>
	/// Persists across respawns. SpawnPlayer re-applies it, and only a full restart in ResetGame
	/// clears it.
	/// </summary>
	bool coinDoublerIsActive = false;
	public bool CoinDoublerIsActive {
		get { return coinDoublerIsActive; }
	}
	bool shieldIsActive = false;
	bool isShowingLastSecondsCountdown = false;

	/// <summary>
	/// Pose stored from the latest endless checkpoint. SpawnPlayer uses it only in endless mode
	/// while currentCheckpointIdentifier is non-empty, and an empty or repeated id resets it to the
	/// origin with identity rotation.
	/// </summary>
	Vector3 endlessLatestCheckpointPosition = Vector3.zero;
	Quaternion endlessLatestCheckpointRotation = Quaternion.identity;

	/// <summary>
	/// Filled by InsertGhostData and consumed by the next ghost spawn, which then sets it back to
	/// null. Data inserted after the ghost already exists is not loaded.
	/// </summary>
	byte[] cachedGhostData = null;

	Player playerInstance;
	/// <summary>
	/// True from the end of the countdown until StopGame runs. OnGameOver ignores calls while it is
	/// false, so the time-limit check in Update can fire on later frames without ending the game
	/// twice.
	/// </summary>
	bool isGameRunning = false;
	bool didWinGame = false;
	bool didRetry = false;

    public ObscuredBool DidRefillLivesOnce;
    public ObscuredBool LivesRefilledWithVideoWatched;
	public string VisualPlayerLivesRemaining { get; private set; }
	
	ObscuredInt playerLivesRemaining;
	/// <summary>
	/// A value of -1 means unlimited lives and is displayed as "∞". OnGameOver decrements only
	/// values above zero, so -1 never changes and 0 never goes negative.
	/// </summary>
	int PlayerLivesRemaining {
		get { return playerLivesRemaining; }
		set {
			playerLivesRemaining = value;
			VisualPlayerLivesRemaining = value != -1 ? value.ToString() : "∞";
		}
	}

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet {
		get { return GameController.DataSheet; }
	}
    private MultiplayerController MultiplayerController {
		get { return Singleton<MultiplayerController>.Instance; }
	}
	
	private DailyChallengeController DailyChallengeController
	{
		get { return Singleton<DailyChallengeController>.Instance; }
	}

	private GameController GameController
	{
		get { return Singleton<GameController>.Instance; }
	}

	const string LeaderboardIdentifierFormat = "campaign_level_{0}";

	int maxSecondsForMultiplayer = int.MinValue;
	/// <summary>
	/// Reads the setting once and caches it, using int.MinValue to mean "not read yet". If the
	/// sheet itself returned int.MinValue, the setting would be read again on every access.
	/// MaxSecondsForDailyChallenge below follows the same pattern.
	/// </summary>
	public int MaxSecondsForMultiplayer
	{
		get
		{
			if (maxSecondsForMultiplayer == int.MinValue)
			{
				maxSecondsForMultiplayer = DataSheet.Settings.GetInt("multiplayer_max_time_in_seconds");
			}
			return maxSecondsForMultiplayer;
		}
	}
	
	int maxSecondsForDailyChallenge = int.MinValue;
	public int MaxSecondsForDailyChallenge
	{
		get
		{
			if (maxSecondsForDailyChallenge == int.MinValue)
			{
				maxSecondsForDailyChallenge = DataSheet.Settings.GetInt("dailychallenge_max_time_in_seconds");
			}
			return maxSecondsForDailyChallenge;
		}
	}
	
	/// <summary>
	/// Menu scenes and scenes without track names return before calling WaitForCompletion, so in
	/// those scenes scene setup never waits on this manager.
	/// </summary>
	protected override void Awake() 
	{
		SetInstance(this);

		if(TrackNames == null)
		{
			return;
		}
		
		if (IsInMenuScene()) 
		{
			return;
		}
		sceneInitializer.WaitForCompletion(LevelManagerIdentifier);
	}

	/// <summary>
	/// Waits until both player data and the data sheet exist, because every branch below reads
	/// them. It then chooses the track list and file location for the current mode and starts the
	/// async load.
	/// </summary>
	IEnumerator Start () 
	{
		while(PlayerData == null || DataSheet == null)
		{
			yield return null;
		}

		if(TrackNames == null)
		{
			yield break;
		}

		if (IsInMenuScene()) 
		{
			yield break;
		}

		if(GameController.GameMode == GameMode.Multiplayer)
		{
			MultiplayerController.InitializeMultiplayerMode();
		}
        
		// switch to player selected level
        if (!IsLevelEditor && GameController.GameMode != GameMode.UserCreated)
        {
            // True when the scene was entered from another scene. Single-track modes load the one
            // track the player selected, while multiplayer and the daily challenge load a list of
            // endless tracks.
            if(LoadSceneLoader.IsLoadingFromOtherScene)
            {
				if(GameController.GameMode != GameMode.Multiplayer && GameController.GameMode != GameMode.DailyChallenge)
				{
					TrackNames = new string[] { Singleton<GameController>.Instance.GetPlayerSelectedTrackResourceName() };
				}
				else
				{
					TrackNames = Singleton<GameController>.Instance.GetPlayerSelectedEndlessTracks();
				}
			}
			else if(testOnlyEndlessTracks != null)
			{
				TrackNames = testOnlyEndlessTracks.GetPoolsTracksInRandomOrder(10);
			}
			TrackFileLocation = TrackFileLocation.InternalFolder;
		}
		else if ((IsLevelEditor) && PlayerData != null)
		{
            // In the editor the track comes from the local folder. If no local track name is
            // selected, the editor falls back to the track named "TEMPLATE".
            if(LoadSceneLoader.IsLoadingFromOtherScene)
            {
				string trackName = PlayerData.selectedLocalTrackName;
				if (string.IsNullOrEmpty(trackName)) 
				{
					trackName = "TEMPLATE";
				} 

				Debug.Log("Loading user-made track: " + trackName);
				TrackNames = new string[] {trackName};
				TrackFileLocation = TrackFileLocation.LocalFolder;
			}
		}
		else if ((GameController.GameMode == GameMode.UserCreated) && !string.IsNullOrEmpty(PlayerData.selectedLocalTrackName) && (PlayerData.userCreatedSource == NavigateToType.LevelCreator_Create))
		{
            // user created levels are loaded from the local folder
            TrackNames = new string[] { PlayerData.selectedLocalTrackName };
            TrackFileLocation = TrackFileLocation.LocalFolder;
		}

		// If the user-created branch above does not match, the inspector values are used
		// unchanged. The bool argument makes every listed track load from the local folder.
		InitializeAsync(TrackNames, TrackFileLocation == TrackFileLocation.LocalFolder);

		while(PlayerData == null || DataSheet == null)
		{
			yield return null;
		}
	}

	void Update() {
		if (isGameRunning && GameController.IsEndlessMode()) 
		{
			// With maxSeconds = 120, the last-seconds countdown starts once GameTime passes 115
			// and plays only once. After 120 the run ends with TimeUp. Both checks run only while
			// the game is running in endless mode.
			int maxSeconds = GameController.GameMode == GameMode.Multiplayer ? MaxSecondsForMultiplayer : MaxSecondsForDailyChallenge;
			if (GameTime > maxSeconds - 5 && !isShowingLastSecondsCountdown) {
				gameHUDViewController.PlayLastSecondsCountdown();
				isShowingLastSecondsCountdown = true;
			}
			if (GameTime > maxSeconds) {
				OnGameOver(GameOverReason.TimeUp);
			}
		}

		// only if the game is paused we will allow checking for menu press input here...
		// otherwise it will be checked in FixedUpdate to avoid the need for duplicate input checks
		if(Time.timeScale != 0)
		{
			return;
		}

		CheckMenuPressInput();
	}

	/// <summary>
	/// FixedUpdate does not run while Time.timeScale is 0. That is why Update takes over the menu
	/// check only when the game is paused, so the input is never checked twice in one frame.
	/// </summary>
	void FixedUpdate() 
	{
		CheckMenuPressInput();
	}

	/// <summary>
	/// Dereferences TrackNames without a null check, so every caller tests TrackNames for null
	/// first.
	/// </summary>
	bool IsInMenuScene() 
	{
		for (int i = 0; i < TrackNames.Length; i++) 
		{
			if (TrackNames [i] == "Menu") 
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A menu press is ignored while any tutorial step or blocking HUD view is showing, and for the
	/// menu player. In the editor it returns to the editor; otherwise it pauses the game.
	/// </summary>
	void CheckMenuPressInput()
	{
		if(TutorialManager.Instance != null && TutorialManager.Instance.IsShowingAnyStep())
		{
			return;
		}

		if (PhysicalPlayer != null && PhysicalPlayer.InputController != null && !PhysicalPlayer.IsMenuPlayer && PhysicalPlayer.InputController.DidPressMenu && !gameHUDViewController.IsShowingBlockingView()) {
			
			if(IsLevelEditor)
			{
				GoToLevelEditor();
			}
			else
			{
				ShowPause();
			}
		}
	}

    #region Initialization and SpawnManagement
	public void InitializeAsync(string[] trackNames, bool isCustomLevel, System.Action<bool> callback = null)
	{
		StartCoroutine(InitializeRoutine(trackNames, isCustomLevel, callback));
	}

    /// <summary>
    /// Steps run in order: wait for the right scene to be active, wait for player data, optionally
    /// check ad availability, load the tracks (plus the endless setup), set lives and the score
    /// cap, spawn and wait for the player and ghost, wait for the HUD, then report completion to
    /// the scene initializer.
    /// </summary>
    IEnumerator InitializeRoutine(string[] trackNames, bool isCustomLevel, System.Action<bool> callback = null)
    {
		ExtensionMethods.RaycastHitExtension.ClearMeshCache();
        yield return null;
		if (IsLevelEditor)
		{
			while (!TSSceneManager.IsActiveScene("LevelEditor"))
			{
				yield return null;
			}
		} 
		else
		{
			while (!TSSceneManager.IsActiveScene("GameTest") && !TSSceneManager.IsActiveScene("GameEndless") && !TSSceneManager.IsActiveScene("GameUserCreated"))
			{
				yield return null;
			}
		}

        while (PlayerData == null)
		{
			yield return null;
		}

		// The rewarded-video check runs only in the GameTest scene when no usable powerup is
		// selected and no tutorial is active. The wait is capped at 5 unscaled seconds, and a
		// reply after that deadline is ignored, so adAvailable stays false.
		bool adAvailable = false;
		bool waitForAd = false;
		float timeWaitForAd = Time.unscaledTime + 5;
		int powerupCount = PlayerData.GetSelectedPowerupCount();
		if (TSSceneManager.IsActiveScene("GameTest"))
		{
			if (string.IsNullOrEmpty(PlayerData.selectedPowerupIdentifier) == true || powerupCount <= 0) 
			{
				if(TutorialManager.TutorialState == TutorialState.NONE)
				{
					waitForAd = true;
                    SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (bool success) =>
					{
						if(Time.unscaledTime <= timeWaitForAd)
						{
							waitForAd = false;
							adAvailable = success;
						}
					});
				}
			}
		}

		// Exits either when the callback answers in time or when the deadline passes, so a request
		// that never answers can stall loading for at most about 5 seconds.
		while (waitForAd)
		{
			if (Time.unscaledTime > timeWaitForAd)
			{
				waitForAd = false;
			}
			yield return null;
		}

		List<TrackManager.TrackLoadData> tracksToLoad = new List<TrackManager.TrackLoadData>();
		// Every track in one call gets the same file location. A single call cannot mix local and
		// internal tracks.
		for (int i = 0; i < trackNames.Length; i++) 
		{
			TrackManager.TrackLoadData data = new TrackManager.TrackLoadData();
			data.levelName = trackNames [i];
			if(isCustomLevel)
			{
				data.trackFileLocation = global::TrackFileLocation.LocalFolder;
			}
			else
			{
				data.trackFileLocation = global::TrackFileLocation.InternalFolder;
			}
			tracksToLoad.Add (data);
		}
		yield return SingleSceneSingleton<TrackManager>.Instance.LoadAllASync(tracksToLoad);
		if(GameController.IsEndlessMode())
		{
			yield return StartCoroutine(SingleSceneSingleton<TrackManager>.Instance.InitializeEndlessModeRoutine());
		}
		// Passing true for restartFromBeginning clears both refill flags before the starting lives
		// are set.
		SetLivesToInitialAmount(true, false);
		scoreManager.SetMultiplierCap();

		// The editor spawns no player here; StartGame does that when a test starts. When the scene
		// was entered from another scene, StartGame is not called here.
		if (!IsLevelEditor) {
			SpawnPlayer ();

			while (!playerInstance.IsFullyInitialized)
			{
				yield return null;
			}

			if(GhostPlayer != null)
			{
				while(!GhostPlayer.IsFullyInitialized)
				{
					yield return null;
				}
				GhostPlayer.PlayRecording();
			}

			if (!LoadSceneLoader.IsLoadingFromOtherScene) {
				StartGame (false);
			}
		}

		while (gameHUDViewController == null)
		{
			yield return null;
		}
		// adAvailable is still false at this point if no ad check ran or if the check timed out.
		gameHUDViewController.SetPowerupAdAvailable(adAvailable);

		if (IsLevelEditor) 
		{
			gameHUDViewController.ShowLevelEditor ();
		}

		sceneInitializer.Complete(LevelManagerIdentifier);
	}
	
	/// <summary>
	/// The two flags record how lives were refilled. A restart from the beginning clears them,
	/// while a refill sets DidRefillLivesOnce and, for a video refill,
	/// LivesRefilledWithVideoWatched.
	/// </summary>
	public void SetLivesToInitialAmount(bool restartFromBeginning = false, bool refilledWithVideo = false)
	{
        if(!restartFromBeginning)
        {
            if (refilledWithVideo)
            {
                LivesRefilledWithVideoWatched = true;
            }
            DidRefillLivesOnce = true;
        }
        else
        {
            DidRefillLivesOnce = false;
            LivesRefilledWithVideoWatched = false;
        }

		// Starting lives default to "4". Endless and tutorial play read their amounts from the
		// settings sheet. Any other play derives the amount from the selected character's third
		// stat, and keeps "4" whenever a lookup returns null.
		string lifeAmount = "4";
		if (GameController.IsEndlessMode())
		{
			lifeAmount = DataSheet.Settings.Get("lives_starting_amount_endless");
		}
		else if (TutorialManager.TutorialState != TutorialState.NONE)
		{
			lifeAmount = DataSheet.Settings.Get("lives_starting_amount_tutorial");
		}
		else
		{
			string playerSelectedCharacterIdentifier = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;

			DataCharacter playerSelectedCharacter = DataSheet.Characters.GetCharacterById(playerSelectedCharacterIdentifier);
			PlayerCharacterUnlock playerCharacterUnlock = PlayerData.CharacterUnlocks.GetCharacterById(playerSelectedCharacterIdentifier);

			if(playerSelectedCharacter != null && playerCharacterUnlock != null)
			{
				// Example: a startingStatThree of 2 plus 1 purchased upgrade gives stat level 3.
				// If that level's effect has a value2 of 4.6, lifeAmount becomes "5".
				int statLevelThree = playerSelectedCharacter.startingStatThree + playerCharacterUnlock.statThreeUpgradeCounter;
				DataStatUpgrade dataStatThreeLevel = DataSheet.StatUpgrades.GetStatUpgradeForLevel(statLevelThree);
				if(dataStatThreeLevel != null)
				{
					DataStatUpgrade.StatEffect statEffect = dataStatThreeLevel.GetStatEffect(true, 3);
					if(statEffect != null)
					{
						lifeAmount = Mathf.RoundToInt(statEffect.value2).ToString();
					}
				}
			}
		}
		// int.Parse throws if the settings sheet holds a non-integer string.
		PlayerLivesRemaining = int.Parse(lifeAmount);
	}

	/// <summary>
	/// Cleans up any previous player, instantiates a new one at the checkpoint or start pose,
	/// applies the selected body and ride skins, then pushes the current shield and doubler state
	/// to the new instance.
	/// </summary>
	void SpawnPlayer()
    {
		if (playerInstance != null) {
			playerInstance.Cleanup ();
		}
		playerInstance = null;

		if (PlayerPrefab != null) 
		{
			playerInstance = GameObject.Instantiate (PlayerPrefab);
		}

		// no ghost-player while recording a match or in the daily challenge
		if (GhostPlayerPrefab != null && GhostPlayer == null && !MultiplayerController.IsRecordingAMatch && GameController.GameMode != GameMode.DailyChallenge)
		{
			GhostPlayer = GameObject.Instantiate (GhostPlayerPrefab);
			if (GhostPlayer != null)
			{
				GhostPlayer.gameObject.SetActive(true);
				// Loads whatever bytes InsertGhostData stored, which is null if none were
				// inserted, and then clears the cache so the same recording is not loaded twice.
				GhostPlayer.LoadRecording(cachedGhostData);
				cachedGhostData = null;
			}
		}

		Vector3 spawnPosition = Vector3.zero;
		Quaternion spawnRotation = Quaternion.identity;
		// Endless mode respawns at the stored checkpoint pose. Every other case asks TrackManager
		// for the pose, passing the checkpoint id, which is null when spawning at the track start.
		if(GameController.IsEndlessMode() && !string.IsNullOrEmpty(currentCheckpointIdentifier))
		{
			spawnPosition = endlessLatestCheckpointPosition;
			spawnRotation = endlessLatestCheckpointRotation;
		}
		else
		{
			spawnPosition = SingleSceneSingleton<TrackManager>.Instance.GetStartingPosition(currentCheckpointIdentifier);
			spawnRotation = SingleSceneSingleton<TrackManager>.Instance.GetStartingRotation(currentCheckpointIdentifier);
		}
		
		playerInstance.transform.SetPositionAndRotation(spawnPosition, spawnRotation);
		playerInstance.gameObject.SetActive(true);

		// init the skin
		string playerSelectedBodySkinIdentifier = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
		string playerSelectedBikeSkinIdentifier = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;

		playerInstance.InitByIds(playerSelectedBodySkinIdentifier, playerSelectedBikeSkinIdentifier);
		
		// Activate the dependent systems
		SetScoreDoublerActive(coinDoublerIsActive);
		SetShieldActive(shieldIsActive);		
	}

	/// <summary>
	/// The early return keeps the score multiplier and the HUD from being told the same state
	/// twice.
	/// </summary>
	public void SetScoreDoublerActive(bool enabled) 
	{
		if(coinDoublerIsActive == enabled)
		{
			return;
		}
		coinDoublerIsActive = enabled;
		scoreManager.SetPowerupMultiplier(enabled);
		gameHUDViewController.SetCoinDoublerActive(enabled);
	}
	
	/// <summary>
	/// Requires playerInstance to be set. The shield state is stored as well, so a later
	/// SpawnPlayer can restore it.
	/// </summary>
	public void SetShieldActive(bool enabled) 
	{
		shieldIsActive = enabled;
		playerInstance.SetShieldEnabled(enabled);
	}

	/// <summary>
	/// Resets the current game.
	/// </summary>
	/// <param name="restartFromBeginning">If set to <c>true</c> restart from beginning.</param>
	/// <param name="checkPowerups">If set to <c>true</c> check powerups.</param>
	/// <param name="shouldCountRetries">If set to <c>true</c> count this reset as a retry.</param>
    public void ResetGame(bool restartFromBeginning = false, bool checkPowerups = false, bool shouldCountRetries = false) {
		if(!IsLevelEditor)
		{
			if(GameController.GameMode == GameMode.Campaign || GameController.GameMode == GameMode.UserCreated)
			{
				SpilEvents.TrackLevelStartEvent(GameController.GameMode);
			}
			else
			{
				SpilEvents.TrackEndlessModeStartEvent();
			}
		}

        if(shouldCountRetries)
        {
            Retries++;
        }
        else
        {
            Retries = 0;
        }

		if (restartFromBeginning)
		{
			SetLivesToInitialAmount(true, false);
			
			scoreManager.ResetTimer ();

			SetShieldActive(false);
			SetScoreDoublerActive(false);
		}

		didWinGame = false;
		isShowingLastSecondsCountdown = false;

		StartCoroutine(ResetGameRoutine(restartFromBeginning, checkPowerups));
	}

	/// <summary>
	/// Waits for the tracks to reset before destroying the old player. It then resets score, HUD
	/// and camera, and clears the ghost recording only on a full restart, so a checkpoint retry
	/// keeps the recording made so far.
	/// </summary>
	IEnumerator ResetGameRoutine(bool restartFromBeginning, bool checkPowerups = false) {
		yield return SingleSceneSingleton<TrackManager>.Instance.ResetTracks();

		if (playerInstance != null && playerInstance.gameObject != null) 
		{
			GameObject.Destroy(playerInstance.gameObject);
		}

		scoreManager.Reset(restartFromBeginning, currentCheckpointIdentifier != null);
		gameHUDViewController.Reset(scoreManager.NormalScore);
		MainCamera.Reset();
		
		if(restartFromBeginning && NeedsToRecordGhost())
		{
			PhysicalPlayer.Recorder.ClearRecording();
		}

		if (!IsLevelEditor) {
			// A respawn at a checkpoint counts as a retry. UpdateFinishedAchievements grants the
			// no-death achievement only while this is false.
			didRetry = currentCheckpointIdentifier != null;
			SpawnPlayer();
			StartGame(checkPowerups);
		}
		else if (IsLevelEditorTesting) {
			StartGame(checkForPowerup: false);
		}
	}
	#endregion Initialization

	#region Input
	public PlayerInputController GetPlayerInput() {
		if (PhysicalPlayer != null && PhysicalPlayer.InputController != null) {
			return PhysicalPlayer.InputController;
		}
		return null;
	}
	#endregion Input

	#region Game
	/// <summary>
	/// Freezes game time before StopGame, then clears input so a held control does not act on
	/// resume.
	/// </summary>
	public void ShowPause () {
		Time.timeScale = 0;//Deactivate the game time
		StopGame(GameState.Paused);
		gameHUDViewController.ShowPause();
		PhysicalPlayer.InputController.ResetInput();//Prevent player from expecting input while paused
	}
	
	/// <summary>
	/// True only during the synchronous StartGame call made from HidePause. StartGame uses it so
	/// resuming does not count as a new daily-challenge start.
	/// </summary>
	bool isResumingFromPause = false;

	public void HidePause () {
		isResumingFromPause = true;
		StartGame(checkForPowerup: false);
		isResumingFromPause = false;
	}
	
	/// <summary>
	/// Prepares and starts a run: counts daily-challenge starts, offers powerups where the mode
	/// allows, updates coin materials, starts the world music and keeps the screen awake. It then
	/// starts the countdown, whose end calls OnCountdownFinished.
	/// </summary>
	public void StartGame (bool checkForPowerup = false) {
		if(GameState == GameState.Finished)
		{
			GameState = GameState.Paused;
		}
		if(PhysicalPlayer != null)
		{
			PhysicalPlayer.InputController.ResetMenuInput();
		}

		// check if user started endless daily challenge
		if(GameController.GameMode == GameMode.DailyChallenge && !isResumingFromPause)
		{
			PlayerData.NumberOfTimesStartedDailyChallenge = PlayerData.NumberOfTimesStartedDailyChallenge + 1;
		}

		// if user-created, do not offer powerups
		if(GameController.GameMode != GameMode.UserCreated && !GameController.IsEndlessMode() && TutorialManager.TutorialState != TutorialType.Tutorial_1_Rotate)
		{
			// This returns before anything else runs. After the player picks a powerup,
			// ShowPowerupsWhenReady calls StartGame again with false, so the rest of this method
			// runs only once.
			if (checkForPowerup) {
				StartCoroutine(ShowPowerupsWhenReady ());
				return;
			}
			else
			{
				if(!GameController.IsEndlessMode() && TutorialManager.TutorialState != TutorialState.FirstStep_Blocking_powerup_1 && TutorialManager.TutorialState != TutorialState.FirstStep_Blocking_powerup_2 && gameHUDViewController != null)
				{
					gameHUDViewController.SelectPowerup();
				}
			}
		}

		if(onCoinMaterialsUpdate != null)
		{
			onCoinMaterialsUpdate(coinDoublerIsActive);
		}

		if (IsLevelEditor) 
		{
			SpawnPlayer ();
			IsLevelEditorTesting = true;
		}

		// BG MUSIC
		string musicName = "music_World"+PlayerData.selectedWorldIndex.ToString("D2");
		if(!AudioController.IsPlaying(musicName))
		{
			AudioController.PlayMusic(musicName);
		}
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;//Keep the screen from going to sleep

		if(TutorialManager.TutorialState == TutorialType.Tutorial_1_Rotate)
		{
			StartCoroutine(WaitForTutorialStep3(() => 
			{
				if(gameHUDViewController != null)
				{
					gameHUDViewController.PlayStartCountdown(OnCountdownFinished);
				}
				else
				{
					OnCountdownFinished();
				}
			}));
		}
		else if (TutorialManager.TutorialState == TutorialState.SecondStep_Diamond_reward || gameHUDViewController == null)
		{
			OnCountdownFinished();
		}
		else
		{
			gameHUDViewController.PlayStartCountdown(OnCountdownFinished);
		}
	}

	/// <summary>
	/// Waits until the HUD's navigation is set up, is not in a transition, and is active in the
	/// hierarchy before opening the powerup view.
	/// </summary>
	IEnumerator ShowPowerupsWhenReady ()
	{
		while(gameHUDViewController.NavigationController == null || gameHUDViewController.NavigationController.IsInTransition || !gameHUDViewController.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		gameHUDViewController.ShowPowerups (() => {
			StartGame (checkForPowerup: false);
		});
	}

	IEnumerator WaitForTutorialStep3(System.Action callback)
	{
		string step3Str = "step_3";
		TutorialManager.Instance.ShowStep(step3Str, 3);
		while(TutorialManager.Instance.IsShowing(step3Str))
		{
			yield return null;
		}
		callback();
	}

	/// <summary>
	/// Returns without starting if no physical player exists. Otherwise it switches to Playing,
	/// enables and clears input, releases the player, starts ghost recording when needed, and
	/// starts the score timer.
	/// </summary>
	void OnCountdownFinished()
	{
		if(PhysicalPlayer == null)
		{
			return;
		}
		GameController.ResetTimeScale();
		GameState = GameState.Playing;
		PhysicalPlayer.InputController.SetControls(true);
		PhysicalPlayer.InputController.ResetInput();
		PhysicalPlayer.Release();
		
		if(NeedsToRecordGhost())
		{
			PhysicalPlayer.Recorder.StartRecording();
		}
		
		GameController.ResetTimeScale();
		
		isGameRunning = true;
		scoreManager.StartTimer ();
	}
	
	/// <summary>
	/// Only acts outside tutorials and while playing. Starting a new flow stops the running one, so
	/// each call restarts the full 4-second display.
	/// </summary>
	public void StartBetterUIFlow(int index)
	{
		if(TutorialManager.TutorialState != TutorialState.NONE)
		{
			return;
		}
		if(GameState != GameState.Playing)
		{
			return;
		}
		if (currentActiveCoroutine != null) {
			StopCoroutine(currentActiveCoroutine);
		}
		currentActiveCoroutine = StartCoroutine(ShowBetterUIRoutine(index));
	}
	
	Coroutine currentActiveCoroutine = null;
	/// <summary>
	/// WaitForSeconds counts scaled time, so while the game is paused at timeScale 0 the view stays
	/// visible until play resumes.
	/// </summary>
	IEnumerator ShowBetterUIRoutine(int index)
	{
		if(gameHUDViewController != null)
		{
			gameHUDViewController.ShowBetterUI(index);
		}
		yield return new WaitForSeconds(4);
		if(gameHUDViewController != null)
		{
			gameHUDViewController.HideBetterUI();
		}
	}
	
	/// <summary>
	/// Dereferences PhysicalPlayer without a null check. It disables controls, stops the timer, and
	/// stops the ghost recording whenever NeedsToRecordGhost is true.
	/// </summary>
	public void StopGame(GameState newGameState) {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;//Revert back to the time set in settings
		GameState = newGameState;
		PhysicalPlayer.InputController.SetControls(false);
		isGameRunning = false;
		scoreManager.StopTimer ();
		if (NeedsToRecordGhost()) {
			PhysicalPlayer.Recorder.StopRecording();
		}
	}
#endregion Game

#region GameResults
	public void OnWinGame()
	{
		if(!GameController.IsEndlessMode())
		{
			StartCoroutine (OnWinGameRoutine ());
		}
	}

	/// <summary>
	/// Runs only once per run, and only while the character is alive. It pays out rewards, saves,
	/// waits for reward screens to close, and then shows results; in the level editor it shows the
	/// test-complete view instead.
	/// </summary>
	IEnumerator OnWinGameRoutine() {
		// should not be here in endless mode
		if(GameController.IsEndlessMode())
		{
			yield break;
		}
		// should not win more than once or if already dead
		if(didWinGame || !PhysicalPlayer.Character.IsAlive)
		{
			yield break;
		}
		
		// set win flag
		didWinGame = true;

		// disable the shield
		SetShieldActive(false);
		
		// play finished sfx
		AudioController.Play("sfx_game_levelcompleted");
		
		// Increase the score
		scoreManager.OnFinishReached();
		
		// Stop some things
		StopGame(GameState.Finished);
		// Clearing the checkpoint makes the next spawn start from the beginning of the track.
		SetCheckPoint(null);
		

		// check if this is not the level editor
		if (!IsLevelEditor) {
			
			ScoreManager.ScoreCollection scoreCollection = scoreManager.CreateScoreCollection();

			// Check new highscore
			bool newHighScore = false;
			if(GameController.GameMode != GameMode.UserCreated)
			{
				// SetLevelScore reports whether this run set a new high score. The leaderboard
				// receives the stored fastest time for the level, not necessarily this run's time.
				newHighScore = PlayerData.LevelScores.SetLevelScore(PlayerData.selectedLevelIndex, scoreCollection.GetTotalScore(), scoreManager.GameTime, scoreManager.DidCollectDiamond);
				if(!string.IsNullOrEmpty(PlayerData.LoginToken))
				{
					ObscuredFloat fastestTime = PlayerData.LevelScores.GetLevelFastestTimeById(PlayerData.selectedLevelIndex);
					Singleton<LeaderboardController>.Instance.SubmitScore(PlayerData.selectedLevelIndex, fastestTime, (string errorMsg) => 
					{
						if(!string.IsNullOrEmpty(errorMsg))
						{
							Debug.Log("Failed submitting score. ErrorMsg = " + errorMsg);
						}
					});
				}
				else if(GameController.debugMessagesActive)
				{
					Debug.Log("Not submitting score because playerdata has no LoginToken");
				}
			}
				
			// Check stuntbonus
			ObscuredFloat score = 0; 
			// The value used for stars depends on the mode: game time in Normal mode, the retry
			// count for user-created tracks, and 0 for any other mode.
			if(GameController.GameMode == GameMode.Normal)
			{
				score = LevelManager.Instance.GameTime;
			} else if(GameController.GameMode == GameMode.UserCreated) {
				score = scoreCollection.retriesDone;
			}
				
			ObscuredInt perStuntXPReward = 0;
			DataGeneral xpRewardData = DataSheet.General.GetById("single_stunt_reward");
			if(xpRewardData != null && xpRewardData.rewardData != null) {
				perStuntXPReward = xpRewardData.rewardData.xpAmount;
			}
				
			// Example: with 10 XP per stunt and 7 stunts, stunts give 70 XP, which is added to the
			// XP for the stars earned.
			ObscuredInt totalXPRewardForStunts = perStuntXPReward*scoreCollection.stuntCount;
				
			int starCount = DataSheet.General.GetStarsRewarded(GameController.GameMode, score);
			ObscuredInt xpReward = (ObscuredInt)(DataSheet.General.GetTotalXPRewardForStars(starCount, GameController.GameMode) + totalXPRewardForStunts);
			ObscuredInt goldReward = DataSheet.General.GetTotalGoldRewardForStars(starCount, GameController.GameMode);
			
			if (scoreCollection.didCollectDiamond) {
				PlayerData.Currencies.AddDiamonds(1, SpilWalletUtil.Reason_EventReward, "Game Results");
			}
			
			// Update gold earned achievements; their XP comes before the race's, whose level-up the results raise
			UpdateFinishedAchievements((int)(long)scoreCollection.gameScore + goldReward, (ObscuredInt)starCount);

			// Update currencies and save game
			PlayerData.Currencies.AddGold((int)(long)scoreCollection.gameScore + goldReward, SpilWalletUtil.Reason_EventReward, "Game Results");
			PlayerData.Experience.AddExperience(xpReward, false);
			
			// track game-complete event
			if(GameController.IsEndlessMode())
			{
				SpilEvents.TrackEndlessModeEndEvent(FurthestDistance);
			}
			else
			{
				SpilEvents.TrackLevelCompleteEvent(score, starCount);
			}

			SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_EventReward);
			
			// determine if chest was awarded
			bool didAwardChest = false;
			ChestType awardedChestType = ChestType.Unknown;
			if (GameController.GameMode != GameMode.UserCreated)
				didAwardChest = PlayerData.Chests.TryGetWinningChest(PlayerData.selectedLevelIndex, starCount, out awardedChestType);
			
			// Ads are enabled only when the setting parses as an integer and the selected level
			// index is at or above it. For example, a setting of "6" enables ads from level index
			// 6 onward, while an empty or invalid setting changes nothing.
			int levelIndexToStartShowingAds = 4;
			string unlockString = DataSheet.Settings.Get("ads_unlock_on_level_complete");
			if(!string.IsNullOrEmpty(unlockString) && int.TryParse(unlockString, out levelIndexToStartShowingAds))
            {
				if(PlayerData.selectedLevelIndex >= levelIndexToStartShowingAds)
				{
					PlayerData.canShowAds = true;
				}
			}

			// One frame is yielded before and after the save.
			yield return null;
			GameController.SavePlayerData(true, null);
			yield return null;
			// The finish's reward screens (achievements) are closed before the results come over them.
			while(SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing)
			{
				yield return null;
			}

			// Finishing a level during the diamond-reward or chest-reward tutorial step ends the
			// tutorial.
			if (TutorialManager.TutorialState == TutorialState.SecondStep_Diamond_reward || TutorialManager.TutorialState == TutorialState.ThirdStep_Chest_reward)
			{
				TutorialManager.Instance.EndTutorial();
			}
			
			if(gameHUDViewController != null)
			{
				gameHUDViewController.ShowGameResults(newHighScore, false, didAwardChest, awardedChestType);
			}
		} 
		else if(gameHUDViewController != null) {
			gameHUDViewController.ShowTestComplete ();
		}
	}
	
	/// <summary>
	/// Skipped in the editor and in endless mode. User-created tracks only mark their own
	/// achievement; campaign wins update world completion, star and no-death progress and the gold
	/// total.
	/// </summary>
	void UpdateFinishedAchievements(ObscuredInt goldEarned, ObscuredInt starCount)
	{
		if(IsLevelEditor || GameController.IsEndlessMode())
		{		
			return;
		}
		
		if(GameController.GameMode == GameMode.UserCreated)
		{
			AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_UGC, 100);
			return;
		}

		// first get the number of levels for the current world and the number completed
		ObscuredInt completedCount = PlayerData.LevelScores.GetFinishedLevelCountForWorld(PlayerData.selectedWorldIndex);
		ObscuredInt levelCountForWorld = DataSheet.Levels.GetLevelCountForWorld(PlayerData.selectedWorldIndex);

		// then calculate the percentage of levels completed and set matching achievement
		double percentageCompleted = ((double)completedCount / (double)levelCountForWorld) * 100;
		AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_World1Complete, percentageCompleted); 
		
		// see if it was first 3 star race in any race
		if((int)starCount == 3)
		{
			AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_First3StarRace, 100);
			
			// then do the same for stars
			ObscuredInt starsEarned = PlayerData.LevelScores.GetEarnedStarsForWorld(PlayerData.selectedWorldIndex);
			ObscuredInt starsPossible = DataSheet.Levels.GetTotalStarsForWorld(PlayerData.selectedWorldIndex);

			// then calculate the percentage of stars earned and set matching achievement
			double starsPercentage = ((double)starsEarned / (double)starsPossible) * 100;
			AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_World1AllStars, starsPercentage); 
		}

		// perfectionist = Complete any race without dying
		if (didRetry == false) {
			AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_Perfectionist, 100);
		}

		// also check the player achievement data for gold earned
		PlayerAchievementModel achievementModel = PlayerData.Achievements;
		
		achievementModel.goldEarnedInRaces += goldEarned;
		// update percentage
		ObscuredDouble goldPercentagePrimitive = (achievementModel.goldEarnedInRaces / 100000) * 100;
	
		AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_100K, goldPercentagePrimitive);
	}
#endregion GameResults

	#region Multiplayer

	/// <summary>
	/// Must be called before SpawnPlayer creates the ghost, because the ghost loads the cached
	/// bytes only at spawn time.
	/// </summary>
	public void InsertGhostData(byte[] ghostByteData)
	{
		cachedGhostData = ghostByteData;
	}

	void SubmitScore(long score)
	{
		StartCoroutine(SubmitScoreRoutine(score));
	}

	IEnumerator SubmitScoreRoutine(long score)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.LogWarning("Unable to submit score, user is not connected!");
			yield break;
		}

		string leaderboardIdentifier = string.Format(LeaderboardIdentifierFormat, PlayerData.selectedLevelIndex);
		SubmitScoreRequest request = new SubmitScoreRequest()
		{
			leaderboardIdentifier = leaderboardIdentifier,
			score = (int)score,
		};

		WebRequest<BoolResponse> webRequest = new WebRequest<BoolResponse>("leaderboard", HttpRequestMethod.POST, request);
		while (!webRequest.IsDone())
		{
			yield return null;
		}

		WebResponse<BoolResponse> response = webRequest.GetResponse();
		if (!string.IsNullOrEmpty(response.Error))
		{
			// not critical
		}
	}
	#endregion Multiplayer

	#region GameOver
	/// <summary>
	/// Does nothing unless a run is active. It plays the fail audio, warps camera time (a head hit
	/// uses the death warp, anything else the fail warp), takes one life and stops the game.
	/// </summary>
	public void OnGameOver(GameOverReason reason) {
		if(!isGameRunning)
		{
			return;
		}
		AudioController.StopMusic ();
		AudioController.Play ("sfx_game_levelfailed");
		AudioController.PlayMusic("music_LevelFailed");
		MainCamera.WarpTime(reason == GameOverReason.HitHead ? MainCamera.deathTimeWarp : MainCamera.failTimeWarp);
		
		if(PlayerLivesRemaining > 0)
		{
			PlayerLivesRemaining--;
		}
		
		StopGame(GameState.Paused);

		if (GameController.IsEndlessMode())
		{
			OnFinishedEndlessGame();
		}
		else
		{
			// Losing the last life replaces the reported reason with OutOfLives. Unlimited lives
			// (-1) never reach 0 here.
			if(PlayerLivesRemaining == 0)
			{
				reason = GameOverReason.OutOfLives;
			}
			if(GameController.GameMode == GameMode.Campaign || (GameController.GameMode == GameMode.UserCreated && !IsLevelEditor))
			{	
				// track level fail event
				SpilEvents.TrackLevelFailedEvent(0, 0);
			}
			
			if (gameHUDViewController != null) {
				gameHUDViewController.ShowGameOver (reason);
			}
		}
	}

	/// <summary>
	/// Hands the finished endless run to the right controller: daily challenge, registering a new
	/// match, recording an existing match, or sending a new distance. It then gives rewards and
	/// shows results.
	/// </summary>
	void OnFinishedEndlessGame()
	{
		if(!GameController.IsEndlessMode())
		{
			return;
		}

		if(GameController.GameMode == GameMode.DailyChallenge)
		{
			if(GameController.debugMessagesActive)
			{
				Debug.Log("Finished daily challenge!");
			}
			DailyChallengeController.FinishedRace();
			DailyChallengeController.SubmitLeaderboardScore(FurthestDistance);
		}
		else if(MultiplayerController.MultiplayerState == MultiplayerStateType.None || MultiplayerController.MultiplayerState == MultiplayerStateType.CreatingNewFacebookMatch)
		{
			byte[] recordingBytes = PhysicalPlayer.Recorder.GetRecordingBytes();
			MatchDataObject matchData = new MatchDataObject(recordingBytes, TrackNames, SingleSceneSingleton<TrackManager>.Instance.EndlessPool);
			MultiplayerController.RegisterMatchDataForNewMatch(matchData, FurthestDistance);
		}
		else if(MultiplayerController.MultiplayerState == MultiplayerStateType.RecordingExistingMatch)
		{
			byte[] recordingBytes = PhysicalPlayer.Recorder.GetRecordingBytes();
			MatchDataObject matchData = new MatchDataObject(recordingBytes, TrackNames, SingleSceneSingleton<TrackManager>.Instance.EndlessPool);
			MultiplayerController.CreateNewRecordingForCurrentMatch(matchData, FurthestDistance);
		}
		else
		{
			// Sends the new distance along with the previous one, which is -1 on the first call,
			// and then remembers the new value for the next call.
			MultiplayerController.RegisterNewDistance(FurthestDistance, previousFurthestDistance);
			previousFurthestDistance = FurthestDistance;
		}

		if (GameController.IsEndlessMode())
		{
			GiveEndlessModeRewards();
		}
		
		gameHUDViewController.ShowGameResults(false, false, false, ChestType.Unknown);
	}

	/// <summary>
	/// Clears the checkpoint, converts the total score into gold and stunts into XP, counts down
	/// the pack offer, applies the ads unlock, and saves.
	/// </summary>
	void GiveEndlessModeRewards()
	{
		if(!GameController.IsEndlessMode())
		{
			return;
		}
		
		SetCheckPoint(null);
		
		ScoreManager.ScoreCollection scoreCollection = scoreManager.CreateScoreCollection();
		GameController.SavePlayerData(false, null);

		ObscuredLong goldReward = scoreCollection.GetTotalScore();

		ObscuredInt perStuntXPReward = 0;
		DataGeneral xpRewardData = DataSheet.General.GetById("single_stunt_reward");
		if(xpRewardData != null && xpRewardData.rewardData != null) {
			perStuntXPReward = xpRewardData.rewardData.xpAmount;
		}
		
		ObscuredInt xpReward = perStuntXPReward*scoreCollection.stuntCount;
					
		// Update currencies and save game
		PlayerData.Currencies.AddGold((int)(long)goldReward, SpilWalletUtil.Reason_EventReward, "Game Results");
		
		PlayerData.Experience.AddExperience(xpReward, false);

		SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_EventReward);

		// count down to showing a pack
		PlayerData.Packs.DecrementShowPackCountdown();

		int levelIndexToStartShowingAds = 4;
		string unlockString = DataSheet.Settings.Get("ads_unlock_on_level_complete");
		if(!string.IsNullOrEmpty(unlockString) && int.TryParse(unlockString, out levelIndexToStartShowingAds))
        {
			if(PlayerData.selectedLevelIndex >= levelIndexToStartShowingAds)
			{
				PlayerData.canShowAds = true;
			}
		}

        GameController.SavePlayerData(true, null);
	}

	IEnumerator GameOverPauseDelayedRoutine(float seconds) {
		yield return CoroutineUtil.WaitForSecondsRealtime(seconds);
		Time.timeScale = 0;//Deactivate the game time
	}
	#endregion GameOver


	#region GameplayCallbacks

	/// <summary>
	/// An empty id clears the checkpoint even after death, but a real id is ignored while the
	/// character is dead. The default rotation is the all-zero quaternion, not identity.
	/// </summary>
	public void SetCheckPoint(string checkpointId, Vector3 checkpointPos = new Vector3(), Quaternion checkpointRot = new Quaternion()) {
		// don't update the checkpoint if the player has died
		if (!PhysicalPlayer || !PhysicalPlayer.Character || (!PhysicalPlayer.Character.IsAlive && !string.IsNullOrEmpty(checkpointId))) {
			return;
		}
		if (GameController.IsEndlessMode()) {
			endlessLatestCheckpointPosition = checkpointPos;
			endlessLatestCheckpointRotation = checkpointRot;
			SetCheckPointEndless(checkpointId);
		} else {
			SetCheckPointNormal(checkpointId);
		}
	}
	
	/// <summary>
	/// The sound, HUD and score effects fire only for a non-empty id that differs from the current
	/// one. The id is always stored, so null clears the checkpoint.
	/// </summary>
	void SetCheckPointNormal(string checkpointId) {
		if (!string.IsNullOrEmpty(checkpointId) && currentCheckpointIdentifier != checkpointId) {
			AudioController.Play("sfx_game_checkpoint");
			gameHUDViewController.OnCheckpointReached();
			scoreManager.OnCheckpointReached();
		}
		currentCheckpointIdentifier = checkpointId;
	}

	void SetCheckPointEndless(string checkpointId) {
		// don't add the same checkpoint multiple times
		// clear list if current checkpoint is null
		if (string.IsNullOrEmpty(checkpointId) || endlessCheckpointIdentifiersReached.Contains(checkpointId)) {
			currentCheckpointIdentifier = null;
			endlessLatestCheckpointPosition = Vector3.zero;
			endlessLatestCheckpointRotation = Quaternion.identity;
			
			endlessCheckpointIdentifiersReached.Clear ();
		} else {
			// add current to list
			endlessCheckpointIdentifiersReached.Add (checkpointId);
			
			currentCheckpointIdentifier = checkpointId;
			AudioController.Play ("sfx_game_checkpoint");
			gameHUDViewController.OnCheckpointReached ();
			scoreManager.OnCheckpointReached ();
			
			gameHUDViewController.OnGoldEarned (scoreManager.NormalScore, false);
		}
	}
	
	/// <summary>
	/// The powerup effect is switched on before the stock is checked, so it applies even when the
	/// stock is 0. In that case the selection is cleared (when the flag allows) and nothing is
	/// consumed.
	/// </summary>
	public void OnPowerupUsed(ObscuredString powerupIdentifier, bool clearSelectedPowerupIdentifierOnNull = true)
	{
		PlayerPowerupData data = PlayerData.Powerups.GetById(powerupIdentifier);
		
		// activate the powerup
		switch ((string)powerupIdentifier)
		{
		case "PU_Shield":
			SetShieldActive(true);
			break;
		case "PU_CoinDoubler":
			SetScoreDoublerActive(true);
			break;
		}
		
		// check if powerup count is 0, then do not use the powerup
		if(data == null || data.powerupAmount <= 0)
		{
			if(clearSelectedPowerupIdentifierOnNull)
			{
				PlayerData.selectedPowerupIdentifier = null;
			}
			return;
		}
		else
		{
			// reduce powerup count and save powerup settings
			bool success = PlayerData.Powerups.AddPowerupCount(powerupIdentifier, -1, "Powerup Used", "Ingame");

			if(success)
			{
				SpilWalletUtil.SendWalletEvent("Powerup Used");
				gameHUDViewController.OnPowerupUsed(powerupIdentifier);
			}
			else
			{
				Debug.LogError("Unable to consume powerup " + (string)powerupIdentifier);
			}
		}
	}

	public void OnItemPickedUp(string pickupIdentifier)
	{
		scoreManager.OnItemPickedUp(pickupIdentifier);
	}

	public void OnObstacleDestroyed(string identifier) 
	{
		ObscuredInt gold = scoreManager.OnObstacleDestroyed (identifier);
		
		string resultText = DataSheet.Destructables.GetDestroyTextById(identifier);
		gameHUDViewController.OnObstacleDestroyed (resultText, gold);
		
		// Progress counts only until that achievement is complete. Each destroyed obstacle adds
		// one, and 1000 counts as 100 percent, so 250 reports 25. Player data is saved once the
		// callback sees 100 percent or more.
		bool didCompleteDestructableAchievement = PlayerData.Achievements.DidCompleteAchievement (14);
		if (!didCompleteDestructableAchievement) {
			
			double destructablesKilled = PlayerData.Achievements.destructablesKilledInRaces;
			destructablesKilled++;
			PlayerData.Achievements.destructablesKilledInRaces = destructablesKilled;
			
			double destructablesPercentage = (destructablesKilled / 1000) * 100;
			AchievementUtil.SetAchievementProgress (UphillRushAchievement.UR_Destructables, destructablesPercentage, false, didSend => {
				if(destructablesPercentage >= 100)
				{
					Singleton<GameController>.Instance.SavePlayerData(false);
				}
			});
		}
	}

	/// <summary>
	/// Adds the stunt's gold through the score manager, shows the stunt text, and refreshes the
	/// displayed gold total.
	/// </summary>
	public void OnPlayerDidStunt(string identifier) {
		ObscuredInt gold = scoreManager.OnStunt (identifier);
		
		string resultText = DataSheet.Stunts.GetStuntTextById(identifier);
		gameHUDViewController.OnPlayerStunt (resultText, gold);
		
		gameHUDViewController.OnGoldEarned (scoreManager.NormalScore, false);
	}
	
	#endregion GameplayCallbacks

	#region Endless

	public ScoreManager.ScoreCollection GetScoreCollection() {
		// keeping the normal score logic together
		return scoreManager.CreateScoreCollection();
	}

	/// <summary>
	/// Recording needs a physical player with a recorder. The daily challenge and user-created
	/// tracks never record.
	/// </summary>
	public bool NeedsToRecordGhost() {
		
		// check if we have a physical player
		if(!PhysicalPlayer || !PhysicalPlayer.Recorder)
		{
			return false;
		}
		
		// daily challenge never needs to record a ghost
		if(GameController.GameMode == GameMode.DailyChallenge) 
		{
			return false;
		}
		
		// user created levels never need to record ghost
		if(GameController.GameMode == GameMode.UserCreated)
		{
			return false;
		}
		
		return true;
	}

#endregion Endless
	
#region LevelCreator
	
	/// <summary>
	/// Only acts while an editor test is running. It stops play, clears the checkpoint, fully
	/// resets the track, ends test mode, and reopens the editor once the HUD's navigation is ready.
	/// </summary>
	public void GoToLevelEditor ()
	{
		if (!IsLevelEditorTesting)
			return;

		StopGame(GameState.Paused);
		AudioController.StopMusic (0.5f);

		if(PhysicalPlayer != null)
		{
			PhysicalPlayer.InputController.ResetMenuInput();
		}

		SetCheckPoint(null);
		ResetGame (restartFromBeginning:true, checkPowerups:false);
		
		IsLevelEditorTesting = false;
		StartCoroutine(ShowLevelEditorWhenReady());
	}
	
	IEnumerator ShowLevelEditorWhenReady()
	{
		while(gameHUDViewController.NavigationController == null || gameHUDViewController.NavigationController.IsInTransition || !gameHUDViewController.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		gameHUDViewController.ShowLevelEditor();
	}
	
#endregion LevelCreator

	/// <summary>
	/// Ignores focus changes while ads have paused the game. Losing focus during play opens the
	/// pause menu, or returns to the editor during an editor test.
	/// </summary>
	void OnApplicationFocus(bool isFocused) {
		if (Singleton<SpilAds>.Instance.GamePausedByAds)
			return;

		// only if the game is playing does it make sense to trigger the ingame menu
		if (isFocused == false && this.GameState == GameState.Playing) {
			if(TrackNames == null)
			{
				return;
			}

			if (IsInMenuScene()) 
			{
				return;
			}
			
			if(IsLevelEditor)
			{
				GoToLevelEditor();
			}
			else
			{
				ShowPause();
			}
		}
	}

	/// <summary>
	/// Same reaction as losing focus, but triggered when the application is paused.
	/// </summary>
	void OnApplicationPause(bool isPaused) {
		// only if the game is playing does it make sense to trigger the ingame menu
		if (isPaused && this.GameState == GameState.Playing) {
			
			if(TrackNames == null)
			{
				return;
			}

			if (IsInMenuScene()) 
			{
				return;
			}

			if(IsLevelEditor)
			{
				GoToLevelEditor();
			}
			else
			{
				ShowPause();
			}
		}
	}
}

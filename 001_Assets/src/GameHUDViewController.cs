/*
 * Runs the in-game heads-up display for one level scene. Each frame, Update reads score, lives,
 * time, distance and delayed score from the scene's LevelManager, and rewrites a label only when
 * its cached value has changed. Gameplay code calls the public hooks to drive the powerup button
 * and cooldown, the stunt and gold pop-ups, the start countdown and the ride panels. The Show
 * methods push pause, game-over, results, editor and test-complete views onto the navigation
 * stack. Button handlers copy press state into the level's PlayerInputController flags, which the
 * level reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts;
using System.Collections;
using FENRIREX;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public sealed class GameHUDViewController : TSViewController 
{
    #region Unity Referenes
    [HeaderAttribute("ViewController Variables")]
    [SerializeField] private PausedViewController pauseViewController;
    [SerializeField] private GameFailedViewController gameOverViewController;
    [SerializeField] private OutOfLivesViewController outOfLivesViewController;
    [SerializeField] private GameOverNoLivesViewController gameOverNoLivesViewController;
    [SerializeField] private ResultsViewController resultsNormalViewController;
    [SerializeField] private ResultsViewController resultsOtherViewController;
    [SerializeField] private ResultsViewController resultsMultiplayerViewController;
    [SerializeField] private ResultsViewController resultsDailyChallengeViewController;
    [SerializeField] private LevelEditorViewController levelEditorViewController;
    [SerializeField] private PowerupViewController powerupViewController;
    [SerializeField] private TestCompleteViewController testCompleteViewController;

    [HeaderAttribute("Buttons")]
    [SerializeField] private GameObject buttonPowerup;
    [SerializeField] private GameObject buttonPowerupTutorial;

    [HeaderAttribute("Images")]
    [SerializeField] private Image imagePowerupCooldown;
    [SerializeField] private Image imageIconGoldObstacles;
    [SerializeField] private Image imageIconGoldTopLeft;

    [HeaderAttribute("Texts")]
    [SerializeField] private Text textPowerupCounter;
    [SerializeField] private Text textGameTime;
    [SerializeField] private ImageNumberTimer imageGameTime;
    [SerializeField] private Text textGameDistance;
    [SerializeField] private Text textGameScore;
    [SerializeField] private Text textGoldAmount;
    [SerializeField] private Text textPlayerLives;
    [SerializeField] private Text textObstacleBonus;
    [SerializeField] private Text textObstacleBonusMultiplier;
    [SerializeField] private Text textGoldPickupAmount;
    [SerializeField] private Text textDelayedScore;
    [SerializeField] private Text textMultiplayerInfoAgainst;

    [SerializeField] private List<TSEffectsGroup> countdownEffects;
    [SerializeField] private List<TSEffectsGroup> checkpointEffects;
    [SerializeField] private ScoreEffectContainer obstacleBonusEffects;
    [SerializeField] private List<TSEffectsGroup> lastSecondsCountdownEffects;
    [SerializeField] private ScoreEffectContainer goldEffects;
    [SerializeField] private List<TSEffectsGroup> multiplayerInfoEffects;

    [SerializeField] private ParticleSystem delayedScoreParticleEffect;

    [HeaderAttribute("Sprite References")]
    [SerializeField] private Sprite iconGoldMediumNormal;
    [SerializeField] private Sprite iconGoldMediumDoubled;

    [HeaderAttribute("Misc References")]
    [SerializeField] private GameObject rotateLeftButton;
    [SerializeField] private GameObject rotateRightButton;

    [HeaderAttribute("Effects")]
    [SerializeField] private List<BetterUIContainer> betterUIContainers = new List<BetterUIContainer>();

    #endregion

    #region Private Variables
    /// <summary>
    /// Both caches start at -1 so the first comparison in Update fails against a real score of zero
    /// and the label is written on the first frame.
    /// </summary>
    ObscuredLong cachedGameScore = -1;
    ObscuredInt cachedGoldAmount = -1;
    /// <summary>
    /// Starts empty, so the lives label is first written on the first frame the level reports a
    /// non-empty string.
    /// </summary>
    string lastVisualPlayerLivesRemaining = string.Empty;
    /// <summary>
    /// Set by PlayStartCountdown and consumed once by ViewDidAppear or Update, whichever runs
    /// first; clearing it right after starting keeps the countdown from starting twice for one
    /// request.
    /// </summary>
    bool shouldPlayStartCountDown;
    Action onStartCountdownFinished;

    /// <summary>
    /// Kept so InterruptStartCountdown can stop the pending delay before it calls OnReadyFinished.
    /// </summary>
    Coroutine interruptableStartCountdownCoroutine;
    /// <summary>
    /// One handle per pop-up, so a new stunt or gold event can stop the pending fade-out and
    /// schedule a fresh one, restarting the full delay.
    /// </summary>
    Coroutine obstacleBonusFadeOutDelayRoutine;
    Coroutine goldFadeOutDelayRoutine;

    /// <summary>
    /// -1 means no ride panel is open; ShowBetterUI refuses to open a second panel and HideBetterUI
    /// does nothing while it is -1.
    /// </summary>
    int currentBetterIndex = -1;

    ObscuredLong previousDelayedScore;

    /// <summary>
    /// Latches on the first ride-panel press so the menu scene is requested at most once; nothing
    /// in this class resets it.
    /// </summary>
    bool didClickBetterUI = false;

    /// <summary>
    /// Set to -1 so the first Update frame always draws distance and time.
    /// </summary>
    int lastFurthestDistanceRounded = -1;
    float lastTimeInSeconds = -1f;

    #endregion

    #region Properties
    /// <summary>
    /// Can be null while data is loading, which is why Start waits on it before touching the rotate
    /// buttons.
    /// </summary>
    PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    GameController GameController
    {
        get { return Singleton<GameController>.Instance; }
    }

    LevelManager LevelManager
    {
        get { return SingleSceneSingleton<LevelManager>.Instance; }
    }

    PlayerInputController playerInput
    {
        get { return SingleSceneSingleton<LevelManager>.Instance.GetPlayerInput(); }
    }
    #endregion

    #region MonoBehaviour Methods
    /// <summary>
    /// Hides the powerup button until SelectPowerup shows it, then exits without registering if the
    /// scene has no LevelManager. Otherwise it registers itself on the level, shows the distance
    /// label only in endless or user-created levels, then yields one frame at a time until
    /// PlayerData exists. The rotate buttons show only with button controls and are forced off
    /// during the rotate tutorial; ShowRotateButtons turns them back on later.
    /// </summary>
    IEnumerator Start()
    {
        buttonPowerup.SetActive(false);

        if (!SingleSceneSingleton<LevelManager>.Exists)
            yield break;

        SingleSceneSingleton<LevelManager>.Instance.gameHUDViewController = this;

        bool isEndless = GameController.IsEndlessMode();
        bool isLevelEditor = GameController.GameMode == GameMode.UserCreated;

        if (isEndless || isLevelEditor)
        {
            textGameDistance.text = "0 m";
        }

        if (textGameTime != null)
        {
            textGameTime.transform.parent.gameObject.SetActive(true);
        }

        if (textGameDistance != null)
        {
            textGameDistance.transform.parent.gameObject.SetActive((isEndless || isLevelEditor));
        }

        while (PlayerData == null)
            yield return null;

        rotateLeftButton.SetActive(PlayerData.activeControlType == PlayerControlType.Buttons);
        rotateRightButton.SetActive(PlayerData.activeControlType == PlayerControlType.Buttons);

        if (TutorialManager.TutorialState == TutorialType.Tutorial_1_Rotate)
        {
            rotateLeftButton.SetActive(false);
            rotateRightButton.SetActive(false);
        }
    }

    public void SetPowerupAdAvailable(bool adAvailable)
    {
        if (powerupViewController != null)
        {
            powerupViewController.SetAdAvailable(adAvailable);
        }
    }

    /// <summary>
    /// True only for the results and game-over views; pause, powerup, level editor and
    /// test-complete views on top return false.
    /// </summary>
    public bool IsShowingBlockingView()
    {
        return (NavigationController.LocalTopViewController == resultsNormalViewController ||
                NavigationController.LocalTopViewController == resultsOtherViewController ||
                NavigationController.LocalTopViewController == outOfLivesViewController ||
                NavigationController.LocalTopViewController == gameOverNoLivesViewController ||
                NavigationController.LocalTopViewController == gameOverViewController ||
                NavigationController.LocalTopViewController == resultsMultiplayerViewController ||
                NavigationController.LocalTopViewController == resultsDailyChallengeViewController);
    }

    public void ShowRotateButtons()
    {
        rotateLeftButton.SetActive(true);
        rotateRightButton.SetActive(true);

    }

    /// <summary>
    /// SetNativeSize is called after each swap so each icon takes the size of whichever sprite,
    /// normal or doubled, it now shows.
    /// </summary>
    public void SetCoinDoublerActive(bool enabled)
    {
        imageIconGoldObstacles.sprite = enabled ? iconGoldMediumDoubled : iconGoldMediumNormal;
        imageIconGoldObstacles.SetNativeSize();

        imageIconGoldTopLeft.sprite = enabled ? iconGoldMediumDoubled : iconGoldMediumNormal;
        imageIconGoldTopLeft.SetNativeSize();
    }

    /// <summary>
    /// Covers a countdown requested before the HUD finished appearing; Update covers a request made
    /// while the HUD is already visible.
    /// </summary>
    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        if(shouldPlayStartCountDown)
        {
            PlayStartCountdownInternal();

            shouldPlayStartCountDown = false;
        }
    }

    /// <summary>
    /// Polls the level every frame but writes a label only when its value differs from the last one
    /// drawn, so strings are not rebuilt on frames where nothing changed.
    /// </summary>
    void Update()
    {
        if(!SingleSceneSingleton<LevelManager>.Exists)
            return;


        // Waits until navigation has finished any transition, so the countdown effects never start
        // under a view animation.
        if(NavigationController != null && !NavigationController.IsInTransition && shouldPlayStartCountDown)
        {
            PlayStartCountdownInternal();

            shouldPlayStartCountDown = false;
        }

        if(textGameScore != null)
        {
            ObscuredLong currentScore = LevelManager.CurrentScore;

            // In endless mode the score label is never written; only the cache check guards the
            // write in other modes.
            if(cachedGameScore != currentScore && !GameController.IsEndlessMode())
            {
                cachedGameScore = currentScore;

                textGameScore.text = "" + cachedGameScore;
            }

            int goldAmount = 0; // Always 0 for now.

            if(cachedGoldAmount != goldAmount)
            {
                cachedGoldAmount = goldAmount;

                textGoldAmount.text = "" + cachedGoldAmount;
            }
        }

        if(textPlayerLives != null && lastVisualPlayerLivesRemaining != LevelManager.VisualPlayerLivesRemaining)
        {
            lastVisualPlayerLivesRemaining = LevelManager.VisualPlayerLivesRemaining;

            textPlayerLives.text = LevelManager.VisualPlayerLivesRemaining;
        }

        bool isLevelEditor = GameController.GameMode == GameMode.UserCreated;
        // Every mode except multiplayer takes the daily challenge limit. The value is only used in
        // endless mode, where time counts down: with a limit of 60 and GameTime 12.5 the label
        // shows 47.5.
        float maxTime = GameController.GameMode != GameMode.Multiplayer ? LevelManager.MaxSecondsForDailyChallenge : LevelManager.MaxSecondsForMultiplayer;

        // The image-based timer wins when both displays are assigned; each branch keeps
        // lastTimeInSeconds so it redraws only on change.
        if(imageGameTime != null)
        {
            float displayTime = !GameController.IsEndlessMode() ? LevelManager.GameTime : maxTime - LevelManager.GameTime;

            if(lastTimeInSeconds != displayTime)
            {
                imageGameTime.SetToTime(displayTime);

                lastTimeInSeconds = displayTime;
            }
        }
        else if(textGameTime != null)
        {
            float displayTime = !GameController.IsEndlessMode() ? LevelManager.GameTime : maxTime - LevelManager.GameTime;

            if(lastTimeInSeconds != displayTime)
            {
                textGameTime.text = TimeToStringUtil.SecondsToStringMMSSZZ(displayTime);

                lastTimeInSeconds = displayTime;
            }
        }

        // Rounding to whole metres limits label writes: 12.4 and 12.49 both round to 12, so no
        // rewrite, while 12.6 gives 13 and updates.
        int furthestDistanceRounded = Mathf.RoundToInt(LevelManager.FurthestDistance);

        if(textGameDistance != null)
        {
            if(GameController.IsEndlessMode() || isLevelEditor)
            {
                if(furthestDistanceRounded != lastFurthestDistanceRounded)
                {
                    lastFurthestDistanceRounded = furthestDistanceRounded;

                    textGameDistance.text = string.Format("{0} m", lastFurthestDistanceRounded);
                }
            }
        }

        if (textDelayedScore != null)
        {
            ObscuredLong delayedScore = LevelManager.scoreManager.DelayedScore;

            if (previousDelayedScore != delayedScore)
            {
                textDelayedScore.text = "" + delayedScore;
                previousDelayedScore = delayedScore;
            }
        }
    }
    #endregion

    /// <summary>
    /// The cooldown coroutine runs on the LevelManager, so it must be stopped there; afterwards the
    /// counter is refreshed and the cooldown fill is emptied. The cooldown image's active state is
    /// left as it was.
    /// </summary>
    public void Reset(ObscuredLong score)
    {
        textGoldAmount.text = "" + score;

        if(powerupCooldownRoutine != null && SingleSceneSingleton<LevelManager>.Exists)
            SingleSceneSingleton<LevelManager>.Instance.StopCoroutine(powerupCooldownRoutine);

        textPowerupCounter.text = "" + PlayerData.GetSelectedPowerupCount();
        imagePowerupCooldown.fillAmount = 0f;
    }

    /// <summary>
    /// The button shows only when a powerup identifier is selected and its count is above zero;
    /// otherwise it is hidden and the counter left untouched.
    /// </summary>
    public void SelectPowerup()
    {
        var powerupCount = PlayerData.GetSelectedPowerupCount();

        if(string.IsNullOrEmpty(PlayerData.selectedPowerupIdentifier) || powerupCount <= 0)
        {
            buttonPowerup.SetActive(false);

            return;
        }

        buttonPowerup.SetActive(true);
        textPowerupCounter.text = "" + powerupCount;
    }

    public void ShowPowerups(Action onPowerupSelected)
    {
        // The callback is stored on the powerup view before the push so it is in place when the
        // player picks a powerup.
        powerupViewController.onPowerupSelectedCallback = onPowerupSelected;
        NavigationController.PushViewController(powerupViewController, true);
    }

    /// <summary>
    /// Started on the LevelManager rather than on this view, so the cooldown keeps running no
    /// matter what this GameObject's active state is.
    /// </summary>
    Coroutine powerupCooldownRoutine;

    /// <summary>
    /// Events for any powerup other than the selected one are ignored. When the count reaches zero,
    /// the button is hidden and the input flag is cleared so a press still held does not keep
    /// firing. Otherwise any running cooldown is restarted from full.
    /// </summary>
    public void OnPowerupUsed(ObscuredString powerupIdentifier)
    {
        if(PlayerData.selectedPowerupIdentifier != powerupIdentifier)
            return;

        var powerupCount = PlayerData.GetSelectedPowerupCount();

        textPowerupCounter.text = "" + powerupCount;

        if(powerupCount <= 0 || string.IsNullOrEmpty(PlayerData.selectedPowerupIdentifier))
        {
            buttonPowerup.SetActive(false);

            playerInput.menuPowerupUsed = false;

            if(TutorialManager.TutorialState == TutorialType.Tutorial_7_Powerup)
            {
                buttonPowerupTutorial.SetActive(false);
                TutorialManager.TutorialState = 15;
            }
        }
        else
        {
            if(powerupCooldownRoutine != null)
                SingleSceneSingleton<LevelManager>.Instance.StopCoroutine(powerupCooldownRoutine);

            powerupCooldownRoutine = SingleSceneSingleton<LevelManager>.Instance.StartCoroutine(PowerupCooldownRoutine());
        }
    }

    /// <summary>
    /// Empties the fill linearly over 15 seconds of scaled Time.time: at 7.5 s normTime is 0.5 and
    /// the fill is 0.5. Setting timeScale to 0 freezes it. Mathf.Min caps normTime at exactly 1,
    /// which ends the loop; the duration check avoids dividing by zero.
    /// </summary>
    private IEnumerator PowerupCooldownRoutine()
    {
        imagePowerupCooldown.gameObject.SetActive(true);

        imagePowerupCooldown.fillAmount = 1f;

        float duration = 15f;
        float startTime = Time.time;
        var normTime = 0f;
        do
        {
            if(duration > 0f)
                normTime = Mathf.Min((Time.time - startTime) / duration, 1f);
            else
                normTime = 1f;

            imagePowerupCooldown.fillAmount = Mathf.Lerp(1f, 0f, normTime);

            yield return null;
        }
        while(normTime != 1f);

        imagePowerupCooldown.fillAmount = 0f;

        imagePowerupCooldown.gameObject.SetActive(false);
        powerupCooldownRoutine = null;
    }

    // This only adds the results view controller to the navigation stack.
    // The results still have to be populated.
    public void ShowGameResults(bool reachedNewHighscore, bool isPlayerDead, bool didAwardChest, ChestType awardedChestType)
    {
        didAwardChest = false;
        awardedChestType = ChestType.Unknown;

        // Any open ride panel is closed before a results view covers the HUD; every Show method
        // below does the same except ShowGameOver in endless mode, which returns after hiding it.
        HideBetterUI();

        // Normal, Multiplayer and DailyChallenge each have their own results view; every other
        // mode falls through to the shared one.
        if(GameController.GameMode == GameMode.Normal)
		{
            resultsNormalViewController.SetHighScoreAchieved(reachedNewHighscore);
            resultsNormalViewController.PlayResultsAnimation = true;
            resultsNormalViewController.DidAwardChest = didAwardChest;
            resultsNormalViewController.AwardedChestType = awardedChestType;
            resultsNormalViewController.SetResultsReasonText(isPlayerDead);
            NavigationController.PushViewController(resultsNormalViewController, true);
        }
        else if(GameController.GameMode == GameMode.Multiplayer)
        {
            resultsMultiplayerViewController.PlayResultsAnimation = true;
            NavigationController.PushViewController(resultsMultiplayerViewController, true);
        }
        else if (GameController.GameMode == GameMode.DailyChallenge)
        {
            resultsDailyChallengeViewController.PlayResultsAnimation = true;
            // The daily challenge view is always told no high score was reached, whatever the
            // caller passed.
            resultsDailyChallengeViewController.SetHighScoreAchieved(false);
            NavigationController.PushViewController(resultsDailyChallengeViewController, true);
        }
        else
		{
            resultsOtherViewController.SetHighScoreAchieved(reachedNewHighscore);
            resultsOtherViewController.PlayResultsAnimation = true;
            if (resultsNormalViewController != null)
            {
                resultsNormalViewController.DidAwardChest = didAwardChest;
                resultsNormalViewController.AwardedChestType = awardedChestType;
            }
            resultsOtherViewController.SetResultsReasonText(isPlayerDead);
            NavigationController.PushViewController(resultsOtherViewController, true);
		}
	}

    public void ShowTestComplete()
    {
        // Pushes only while the HUD is the top view, so a call made while another view is already
        // showing does nothing.
        if (NavigationController.TopViewController == this)
        {
            HideBetterUI();
            NavigationController.PushViewController(testCompleteViewController, true);
        }
    }

    public void ShowGameOver(GameOverReason reason)
    {
        // Same top-view guard as ShowTestComplete, so a second game-over while a game-over view is
        // on top is ignored.
        if (NavigationController.TopViewController == this)
        {
            HideBetterUI();
            bool hasCheckpoint = !String.IsNullOrEmpty(SingleSceneSingleton<LevelManager>.Instance.currentCheckpointIdentifier);

            if (GameController.IsEndlessMode())
            {
                //Game is over when you die in endless mode. Just do nothing.
                return;
            }
            else if (reason == GameOverReason.OutOfLives)
            {
                // Running out of lives picks the view by whether a checkpoint identifier is
                // recorded; any other reason uses the general game-over view.
                if (hasCheckpoint)
                {
                    NavigationController.PushViewController(outOfLivesViewController, true);
                }
                else
                {
                    NavigationController.PushViewController(gameOverNoLivesViewController, true);
                }
            }
            else
            {
                NavigationController.PushViewController(gameOverViewController, true);
            }
        }
    }

    public void ShowPause()
    {
        HideBetterUI();

        NavigationController.PushViewController(pauseViewController, true);
    }

    public void ShowLevelEditor()
    {
        HideBetterUI();

        NavigationController.PushViewController(levelEditorViewController, true); 
    }

    #region Game Effects
    /// <summary>
    /// Each group is reset before playing so a repeat trigger restarts the tweens from the
    /// beginning instead of resuming them.
    /// </summary>
    public void PlayLastSecondsCountdown()
    {
        for(int i = 0; i < lastSecondsCountdownEffects.Count; i++)
        {
            lastSecondsCountdownEffects[i].ResetTweensManual();
            lastSecondsCountdownEffects[i].Play(true);
        }
    }

    /// <summary>
    /// Only records the request; ViewDidAppear or Update starts it. A second call before it starts
    /// replaces the stored callback.
    /// </summary>
    public void PlayStartCountdown(Action onStartCountdownFinished)
    {
        shouldPlayStartCountDown = true;

        this.onStartCountdownFinished = onStartCountdownFinished;
    }

    private void PlayStartCountdownInternal()
    {
        // The delay runs alongside the countdown effects; when it ends, OnReadyFinished fires the
        // stored callback.
        interruptableStartCountdownCoroutine = StartCoroutine(InterruptableStartCountdown(1.8f));

        for(int i = 0; i < countdownEffects.Count; i++)
        {
            countdownEffects[i].ResetTweensManual();
            countdownEffects[i].Play(true);
        }
    }

    private IEnumerator InterruptableStartCountdown(float duration)
    {
        yield return CoroutineUtil.WaitForSecondsRealtime(duration);

        OnReadyFinished();
    }

    /// <summary>
    /// Stopping the coroutine means OnReadyFinished is not called by the timer, and the callback
    /// stays stored until OnReadyFinished is next called.
    /// </summary>
    public void InterruptStartCountdown()
    {
        if(interruptableStartCountdownCoroutine != null)
        {
            StopCoroutine(interruptableStartCountdownCoroutine);
        }
    }

    /// <summary>
    /// The callback is cleared after its call, so a later call, from the timer or elsewhere, does
    /// not fire it twice; multiplayer then shows the opponent banner.
    /// </summary>
    public void OnReadyFinished()
    {
        if(onStartCountdownFinished != null)
            onStartCountdownFinished();

        onStartCountdownFinished = null;

        if (GameController.GameMode == GameMode.Multiplayer)
        {
            ShowMultiplayerInfo();
        }
    }
    #endregion

    #region Better UI
    /// <summary>
    /// Opens at most one panel at a time. An index at or past the list count is ignored. Panel 0
    /// loads the recommended ride for the selected level and panel 1 the selected main skin, both
    /// from the large ride sprites in Resources; if loading returns null, the existing sprite
    /// stays.
    /// </summary>
    public void ShowBetterUI(int indexToShow)
    {
        if (currentBetterIndex != -1)
        {
            return;
        }

        if (indexToShow >= betterUIContainers.Count)
        {
            return;
        }

        currentBetterIndex = indexToShow;

        if(betterUIContainers[currentBetterIndex].rideImage != null)
        {
            string imageName = null;

            if (currentBetterIndex == 0)
            {
                imageName = GameController.DataSheet.Levels.GetRecommendedRideById(PlayerData.selectedLevelIndex);
            }
            else if (currentBetterIndex == 1)
            {
                imageName = (string)PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
            }

            string imagePath = "GUI/Rides/Large/" + imageName;

            Sprite sprite = Resources.Load<Sprite>(imagePath);

            if(sprite != null)
                betterUIContainers[currentBetterIndex].rideImage.sprite = sprite;
        }

        for (int i = 0; i < betterUIContainers[currentBetterIndex].panelInEffects.Count; i++)
        {
            betterUIContainers[currentBetterIndex].panelInEffects[i].Play(true);
        }
    }

    /// <summary>
    /// Plays the open panel's out effects and resets the index to -1, which lets ShowBetterUI open
    /// a panel again.
    /// </summary>
    public void HideBetterUI()
    {
        if (currentBetterIndex == -1)
        {
            return;
        }

        if (currentBetterIndex >= betterUIContainers.Count)
        {
            return;
        }

        for (int i = 0; i < betterUIContainers[currentBetterIndex].panelOutEffects.Count; i++)
        {
            betterUIContainers[currentBetterIndex].panelOutEffects[i].Play(true);
        }

        currentBetterIndex = -1;
    }
    #endregion

    /// <summary>
    /// The random-opponent text is set before the match check, so it still appears when there is no
    /// current match; with a match, the text is chosen by multiplayer state, and the named variants
    /// insert the other player's name into the localized format.
    /// </summary>
    public void ShowMultiplayerInfo()
    {
        for(int i = 0; i < multiplayerInfoEffects.Count; i++)
        {
            multiplayerInfoEffects[i].ResetTweensManual();
            multiplayerInfoEffects[i].Play(true);
        }

        if (Singleton<MultiplayerController>.Instance.MultiplayerState == MultiplayerStateType.FindingRandom)
		{
			textMultiplayerInfoAgainst.text = TSLocalization.Instance.GetTranslation("title_recording_race_for_random");
        }

        if (Singleton<MultiplayerController>.Instance.CurrentMatch == null)
        {
            return;
        }

        var otherPlayerObject = Singleton<MultiplayerController>.Instance.CurrentMatch.GetOtherPlayer(null);

        if (Singleton<MultiplayerController>.Instance.MultiplayerState == MultiplayerStateType.CreatingNewFacebookMatch)
		{
			textMultiplayerInfoAgainst.text = string.Format(TSLocalization.Instance.GetTranslation("title_recording_race_for"), otherPlayerObject.PlayerName);
        }
        else if (Singleton<MultiplayerController>.Instance.MultiplayerState == MultiplayerStateType.RecordingExistingMatch)
		{
			textMultiplayerInfoAgainst.text = string.Format(TSLocalization.Instance.GetTranslation("title_recording_race_for"), otherPlayerObject.PlayerName);
        }
        else if (Singleton<MultiplayerController>.Instance.MultiplayerState == MultiplayerStateType.FindingRandom)
        {
            textMultiplayerInfoAgainst.text = TSLocalization.Instance.GetTranslation("title_recording_race_for_random");
        }
        else
		{
			textMultiplayerInfoAgainst.text = string.Format(TSLocalization.Instance.GetTranslation("title_racing_against"), otherPlayerObject.PlayerName);
		}
    }

    // STUNTS
    public void OnCheckpointReached()
    {
        for(int i = 0; i < checkpointEffects.Count; i++)
        {
            checkpointEffects[i].ResetTweensManual();
            checkpointEffects[i].Play(true);
        }
    }

    /// <summary>
    /// Ignored while this component is disabled. The localized text is uppercased, and the previous
    /// fade-out is stopped so the new pop-up gets the full display time.
    /// </summary>
    public void OnPlayerStunt(string stuntText, ObscuredInt multiplier)
    {
        if (!enabled)
            return;
        
        textObstacleBonus.text = TSLocalization.Instance.GetTranslation(stuntText).ToUpper();
        textObstacleBonusMultiplier.text = "×" + multiplier;

        if(obstacleBonusFadeOutDelayRoutine != null)
            StopCoroutine(obstacleBonusFadeOutDelayRoutine);

        obstacleBonusFadeOutDelayRoutine = PlayEffectsForContainer(obstacleBonusEffects);
    }

    /// <summary>
    /// Handled exactly like a stunt and shares the same pop-up, so a destroyed obstacle replaces
    /// any stunt text still showing.
    /// </summary>
    public void OnObstacleDestroyed(string bonusText, ObscuredInt multiplier)
    {
        if (!enabled)
            return;

        textObstacleBonus.text = TSLocalization.Instance.GetTranslation(bonusText).ToUpper();
        textObstacleBonusMultiplier.text = "×" + multiplier;

        if(obstacleBonusFadeOutDelayRoutine != null)
            StopCoroutine(obstacleBonusFadeOutDelayRoutine);

        obstacleBonusFadeOutDelayRoutine = PlayEffectsForContainer(obstacleBonusEffects);
    }

    /// <summary>
    /// Shares the fade-out restart pattern of the stunt pop-up; only gold from a combo also plays
    /// the particle burst.
    /// </summary>
    public void OnGoldEarned(ObscuredLong totalGoldAmount, bool isFromCombo)
    {
        if (!enabled)
            return;
        
        textGoldAmount.text = "" + totalGoldAmount;

        if(goldFadeOutDelayRoutine != null)
            StopCoroutine(goldFadeOutDelayRoutine);

        goldFadeOutDelayRoutine = PlayEffectsForContainer(goldEffects);

        if (isFromCombo)
        {
            delayedScoreParticleEffect.Play();
        }
    }

    /// <summary>
    /// From None the pop-up enters; in any other state it bounces, so events arriving while it is
    /// visible pulse it instead of replaying the entry. The fade-out is then scheduled; on an
    /// inactive GameObject null is returned and no fade-out is scheduled, leaving the container in
    /// its In or Bounce state.
    /// </summary>
    private Coroutine PlayEffectsForContainer(ScoreEffectContainer effectContainer)
    {
        switch (effectContainer.playState)
        {
            case ScoreEffectContainer.PlayState.None:
                effectContainer.PlayInEffects();
                break;
            case ScoreEffectContainer.PlayState.In:
            case ScoreEffectContainer.PlayState.Bounce:
            case ScoreEffectContainer.PlayState.Out:
                effectContainer.PlayBounceEffects();
                break;
        }

        // Never call StartCoroutine if the gameObject is inactive.
        if (this.gameObject.activeInHierarchy)
        {
            return StartCoroutine(PlayOutEffectDelayedRoutine(effectContainer));
        }

        return null;
    }

    private IEnumerator PlayOutEffectDelayedRoutine(ScoreEffectContainer effectContainer)
    {
        // The pop-up stays up for the score manager's multiplier duration before its out effects
        // play.
        yield return CoroutineUtil.WaitForSeconds(SingleSceneSingleton<LevelManager>.Instance.scoreManager.multiplierDuration);

        effectContainer.PlayOutEffects();
    }
    #region Input Selectors
    /// <summary>
    /// Needs an open ride panel and a level. The game is frozen by setting timeScale to 0 and
    /// stopped as paused before the menu scene loads. Normal mode stores two navigation tokens,
    /// world map then ride select; other modes go straight to ride select.
    /// </summary>
    public void OnBetterRideUIPress()
    {
        if (currentBetterIndex == -1 || SingleSceneSingleton<LevelManager>.Instance == null)
        {
            return;
        }

        if (didClickBetterUI)
        {
            return;
        }

        didClickBetterUI = true;

        Time.timeScale = 0f;

        SingleSceneSingleton<LevelManager>.Instance.StopGame(GameState.Paused);

        if (GameController.GameMode == GameMode.Normal)
        {
            PlayerData.navigateToToken = NavigateToType.Worldmap;
            PlayerData.navigateToTokenTwo = NavigateToType.Select_Ride;
        }
        else
        {
            PlayerData.navigateToToken = NavigateToType.Select_Ride;
        }

        Singleton<GameController>.Instance.LoadMainMenuScene(false, true, false);

    }

    /// <summary>
    /// Pressing menu also cancels a pending start countdown, so the timer does not call
    /// OnReadyFinished.
    /// </summary>
    public void OnButtonMenuPress(bool isDown)
    {
        if(playerInput != null)
        {
            playerInput.menuPressedMenu = isDown;

            InterruptStartCountdown();
        }
    }
    /// <summary>
    /// These handlers copy the button's held state into the input flag; the UI must send the
    /// release (false) too, or the flag stays set.
    /// </summary>
    public void OnButtonPowerupPress(bool isDown)
    {
        if(playerInput != null)
        {
            playerInput.menuPowerupUsed = isDown;
        }
    }

    public void OnButtonPowerupPressTutorial(bool isDown)
    {
        if (playerInput != null)
        {
            playerInput.menuPowerupUsedTutorial = isDown;
        }
    }

    public void OnButtonMoveLeft(bool isDown)
    {
        if(playerInput != null)
        {
            playerInput.menuMoveBackward = isDown;
        }
    }

    public void OnButtonMoveRight(bool isDown)
    {
        if(playerInput != null)
        {
            playerInput.menuMoveForward = isDown;
        }
    }

    public void OnButtonRotateLeft(bool isDown)
    {
        if(playerInput != null)
        {
            playerInput.menuRotateLeft = isDown;
        }
    }

    public void OnButtonRotateRight(bool isDown)
    {
        if(playerInput != null)
        {
            playerInput.menuRotateRight = isDown;
        }
    }

    /// <summary>
    /// In the level editor, back acts as a menu press through the input flags; in any other level
    /// it uses the base navigation back.
    /// </summary>
    public override void Back()
    {
        if(SingleSceneSingleton<LevelManager>.Instance == null)
            return;

        if(SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor && playerInput != null)
        {
            playerInput.menuPressedMenu = true;
        }
        else
        {
            base.Back();
        }
    }
    #endregion

    #region Types
    /// <summary>
    /// Tracks one pop-up through None, In, repeated Bounce, Out and back to None; playState is
    /// public so PlayEffectsForContainer can choose between entry and bounce.
    /// </summary>
    [Serializable]
    public class ScoreEffectContainer
    {
        [SerializeField] private List<TSEffectsGroup> inEffects = new List<TSEffectsGroup>();
        [SerializeField] private List<TSEffectsGroup> bounceEffects = new List<TSEffectsGroup>();
        [SerializeField] private List<TSEffectsGroup> outEffects = new List<TSEffectsGroup>();

        [HideInInspector] public PlayState playState;
        
        /// <summary>
        /// Counts out effects still running; -1 until the first PlayOutEffects call.
        /// </summary>
        private int outEffectsRemaining = -1;

        public void PlayInEffects()
        {
            playState = PlayState.In;

            for(int i = 0; i < inEffects.Count; i++)
            {
                inEffects[i].ResetTweensManual();
                inEffects[i].Play(true);
            }
        }

        public void PlayBounceEffects()
        {
            playState = PlayState.Bounce;

            for (int i = 0; i < bounceEffects.Count; i++)
            {
                bounceEffects[i].ResetTweensManual();
                bounceEffects[i].Play(true);
            }
        }

        /// <summary>
        /// The listener is removed before it is added so repeated calls keep one subscription per
        /// effect. A duplicate would decrement the counter twice per finish. With no out effects
        /// the state returns to None at once.
        /// </summary>
        public void PlayOutEffects()
        {
            outEffectsRemaining = outEffects.Count;

            playState = PlayState.Out;

            for (int i = 0; i < outEffects.Count; i++)
            {
                outEffects[i].onFinished.RemoveListener(OnOutEffectFinished);
                outEffects[i].ResetTweensManual();
                outEffects[i].Play(true);
                outEffects[i].onFinished.AddListener(OnOutEffectFinished);
            }

            if(outEffectsRemaining == 0)
            {
                playState = PlayState.None;
            }
        }

        /// <summary>
        /// With two out effects the counter goes 2, 1, 0 and the state returns to None. A finish
        /// arriving after In or Bounce has started leaves that state alone, because playState is no
        /// longer Out.
        /// </summary>
        private void OnOutEffectFinished()
        {
            outEffectsRemaining--;

            if(outEffectsRemaining == 0 && playState == PlayState.Out)
            {
                playState = PlayState.None;
            }
        }

        public enum PlayState
        {
            None,
            In,
            Bounce,
            Out
        }
    }

    /// <summary>
    /// Only panels 0 and 1 get a ride sprite from ShowBetterUI; rideImage may be left null to skip
    /// loading.
    /// </summary>
    [Serializable]
    public class BetterUIContainer
    {
        public List<TSEffectsGroup> panelInEffects;
        public List<TSEffectsGroup> panelOutEffects;
        public Image rideImage;
    }
    #endregion
}

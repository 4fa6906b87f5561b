/*
 * Runs the main menu screen: it waits for game data, the navigation stack and the menu character
 * to be ready, then either starts the tutorial, shows a promo popup, or follows the pending
 * navigation token before refreshing its badges, ad button and multiplayer button. Button handlers
 * push other screens onto the navigation stack, and most of them also hide the timed pack view.
 * Every handler returns early while ignoreButtons is set; SetIgnoreInput raises it during
 * asynchronous social and ad calls, and Update clears it after 5 seconds of unscaled time. Daily
 * login is checked at most once per appearance through didCheckDailyLoginOnEnter and the static
 * CanShowDailyLogin, which ViewDidAppear sets and ViewWillDisappear clears, and again on each
 * focus gain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using Scene = UnityEngine.SceneManagement.Scene;

public sealed class MainMenuViewController : FENRIREX.TSViewController
{
    /// <summary>
    /// Plays one list of effect groups on Show and another on Hide. isShowing makes repeated Show
    /// or Hide calls do nothing, so effects never replay while already in that state.
    /// </summary>
    [System.Serializable]
    public class LevelEditorTeaser
    {
        /// <summary>
        /// Starts false, so a Hide before any Show plays nothing.
        /// </summary>
        private bool isShowing = false;

        public List<FENRIREX.TSEffectsGroup> inEffects = new List<FENRIREX.TSEffectsGroup>();

        public List<FENRIREX.TSEffectsGroup> outEffects = new List<FENRIREX.TSEffectsGroup>();

        public void Show()
        {
            if (isShowing)
            {
                return;
            }

            isShowing = true;

            for (int i = 0; i < inEffects.Count; i++)
            {
                inEffects[i].Play(true);
            }
        }

        public void Hide()
        {
            if (isShowing == false)
            {
                return;
            }

            isShowing = false;

            for (int i = 0; i < outEffects.Count; i++)
            {
                outEffects[i].Play(true);
            }            
        }
    }

    #region Statics

    /// <summary>
    /// Static, so it is shared by every instance. Start's coroutine waits until it is true before
    /// the daily login check; ViewDidAppear sets it and ViewWillDisappear clears it.
    /// </summary>
    public static bool CanShowDailyLogin = false;

    #endregion

    #region Serializable Fields - Internal

    [Header("Internal elements.")]

    [SerializeField]
    private Text textWatchToEarnRewardValue;

    [SerializeField]
    private GameObject buttonWatchToEarn;

    [SerializeField]
    private GameObject objectToGooglePlay;

    [SerializeField]
    private GameObject objectToGameCenter;

    [SerializeField]
    private GameObject objectNewMissions;

    [SerializeField]
    private GameObject objectInputblockOverlay;

    [SerializeField]
    private LevelEditorTeaser levelEditorTeaser;

    [SerializeField]
    private SceneInitializer sceneInitializer;

    [Header("Multiplayer elements")]

    [SerializeField]
    private GameObject objectButtonMultiplayerUnlocked;

    [SerializeField]
    private GameObject objectButtonMultiplayerLocked;

    [SerializeField]
    private GameObject objectStarContainer;

    [SerializeField]
    private GameObject objectComingSoonContainer;

    [SerializeField]
    private Text textStarAmountLocked;

    [SerializeField]
    private Text textStarAmountUnlocked;

    #endregion

    #region Serializable Fields - External

    [Header("External elements.")]

    [SerializeField]
    private FENRIREX.TSViewController levelCreatorTopRatedViewController;

    [SerializeField]
    private FENRIREX.TSViewController levelCreatorNewViewController;

    [SerializeField]
    private FENRIREX.TSViewController levelCreatorDownloadViewController;

    [SerializeField]
    private FENRIREX.TSViewController levelCreatorCreateViewController;

    [SerializeField]
    private SelectionViewController selectionViewController;

    [SerializeField]
    private LevelSelectionViewController levelSelectionViewController;

    [SerializeField]
    private FENRIREX.TSViewController settingsViewController;

    [SerializeField]
    private FENRIREX.TSViewController missionsViewController;

    [SerializeField]
    private StoreViewController storeViewController;

    [SerializeField]
    private FENRIREX.TSViewController tutorialCharacterSelectViewController;

    [SerializeField]
    private PlayerStatsViewController playerStatsViewController;

    [SerializeField]
    private MultiplayerViewController multiplayerViewController;

    [SerializeField]
    private DailyChallengeViewController dailyChallengeViewController;

    [SerializeField]
    private LimitedTimeOfferView timedPackView;

    [SerializeField]
    private PromoScreenShower promoscreenShower;

    #endregion

    private SocialNetworkWrapper SocialNetwork
    {
        get { return SocialNetworkWrapper.Instance; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private GameController GameController
    {
        get { return GameController.Instance; }
    }

    #region Private Fields

    /// <summary>
    /// Keeps Start and ViewDidAppear from both running CheckDailyLogin in one appearance;
    /// ViewWillDisappear resets it so the next appearance checks again.
    /// </summary>
    private bool didCheckDailyLoginOnEnter = false;

    private bool ignoreButtons = false;

    /// <summary>
    /// Seconds left before Update releases the input block; SetIgnoreInput sets it to 5 when
    /// blocking and 0 when releasing.
    /// </summary>
    private float currentCooldownIgnoreInput = 0;

    private bool shouldShowWatchAdForFreeDiamondsButton = false;

    private bool isAdAvailable = false;

    /// <summary>
    /// Starts at -1 so the first UpdateTextValues call writes the label, unless the reward amount
    /// itself casts to -1.
    /// </summary>
    private int cachedWatchToEarnRewardValue = -1;

    #endregion

    #region TSViewController Functions

    /// <summary>
    /// Registers with sceneInitializer first and calls Complete once on each branch below,
    /// including the tutorial and animated pack exits, so scene setup is never left waiting on this
    /// screen.
    /// </summary>
    private IEnumerator Start()
    {
        sceneInitializer.WaitForCompletion(GetType().Name);

        while (DataSheet == null || PlayerData == null)
        {
            yield return null;
        }

        yield return null;

        while (NavigationController == null)
        {
            yield return null;
        }

        while (MenuCharacterRideInitialization.IsWaitingForCompletion)
        {
            yield return null;
        }

        // Read only here, so UpdateAdAvailability and the ad recheck in OnApplicationFocus do
        // nothing until Start reaches this line.
        shouldShowWatchAdForFreeDiamondsButton = DataSheet.Settings.GetBool("show_watch_ad_for_free_diamonds_button_mainmenu_and_shop");

        bool showMainMenuTransition = false;

        // Routing decisions happen only when this menu is the settled top view; otherwise it only
        // completes scene initialization and goes on to wait for CanShowDailyLogin.
        if (NavigationController.TopViewController == this && !IsInTransition)
        {
            // The tutorial branch ends the coroutine right after pushing character select, so
            // Start's daily login check and value refresh are skipped on this path.
            if (TutorialManager.ShouldPlayTutorial && TutorialManager.TutorialState == TutorialState.NONE)
            {
                NavigationController.PushViewController(tutorialCharacterSelectViewController, true);
				sceneInitializer.Complete(GetType().Name);

                yield break;
            }
            else
            {
                PromoType promoTypeShown = PromoType.Unkown;

                // Promo popups are tried only while a navigation token is pending and no tutorial
                // is running; the popup's close callback routes through OnPackPopupClosedCallback.
                if (PlayerData.navigateToToken != NavigateToType.None && TutorialManager.TutorialState == TutorialState.NONE)
                {
                    promoTypeShown = promoscreenShower.ShowPromoPopups(OnPackPopupClosedCallback, PlayerData.PromotypeToShowIndex);
                }

				sceneInitializer.Complete(GetType().Name);

                // For an animated pack the menu deactivates itself and stops here, leaving
                // navigation to OnPackPopupClosedCallback; for any other result, including Unkown,
                // navigation runs right away.
                if (promoTypeShown == PromoType.AnimatedPack)
                {
                    gameObject.SetActive(false);
                    yield break;
                }

                NavigateToOtherViewControllers();
            }
        }
		else
		{
			sceneInitializer.Complete(GetType().Name);
		}

        // Waits for ViewDidAppear to set the static flag, so rewards and counters are handled only
        // once the menu is actually on screen.
        while (!CanShowDailyLogin)
        {
            yield return null;
        }

        if (showMainMenuTransition)
        {
            StartTransitionIn(true);
            Parallax.active = true;
        }

        UpdateUserValues();

        if (!didCheckDailyLoginOnEnter)
        {
            CheckDailyLogin();
            didCheckDailyLoginOnEnter = true;
        }

        UpdateTextValues();

        CheckMultiplayerButton();
    }

    /// <summary>
    /// Turns PlayerData.navigateToToken into a push of the matching screen. Tokens with no screen
    /// of their own fall to default, which keeps the menu on top, plays its transition in and shows
    /// the timed pack buttons. The token is reset afterwards, so a second call falls to default;
    /// for example, token Store pushes the store, resets to None and plays no menu transition.
    /// </summary>
    private void NavigateToOtherViewControllers()
    {
        bool showTransition = false;

        switch (PlayerData.navigateToToken)
        {
            case NavigateToType.Worldmap:
                {
                    NavigationController.PushViewController(levelSelectionViewController, true);
                }
                break;

            case NavigateToType.Store:
                {
                    NavigationController.PushViewController(storeViewController, true);
                }
                break;

            // Selection screens cover the menu, so the timed pack view is hidden if it is showing.
            case NavigateToType.Select_Character:
                {
                    selectionViewController.SetSelection(LevelSelectionType.Normal, SelectionViewController.SelectionType.Character);
                    NavigationController.PushViewController(selectionViewController, true);

                    if (timedPackView != null && timedPackView.IsShowing)
                    {
                        timedPackView.Hide();
                    }
                }
                break;

            case NavigateToType.Select_Ride:
                {
                    selectionViewController.SetSelection(LevelSelectionType.Normal, SelectionViewController.SelectionType.Ride);
                    NavigationController.PushViewController(selectionViewController, true);

                    if (timedPackView != null && timedPackView.IsShowing)
                    {
                        timedPackView.Hide();
                    }
                }
                break;
                    
            case NavigateToType.LevelCreator_TopRated:
                {
                    NavigationController.PushViewController(levelCreatorTopRatedViewController, true);
                }
                break;

            case NavigateToType.LevelCreator_New:
                {
                    NavigationController.PushViewController(levelCreatorNewViewController, true);
                }
                break;

            case NavigateToType.LevelCreator_Download:
                {
                    NavigationController.PushViewController(levelCreatorDownloadViewController, true);
                }
                break;

			case NavigateToType.LevelCreator_Create:
				{
					NavigationController.PushViewController(levelCreatorCreateViewController, true);
				}
				break;

            // Multiplayer selection uses the Endless level selection type, the same as
            // OnEndlessModeButtonClick.
            case NavigateToType.Multiplayer_Select_Character:
                {
                    selectionViewController.SetSelection(LevelSelectionType.Endless, SelectionViewController.SelectionType.Character);
                    NavigationController.PushViewController(selectionViewController, true);
                }
                break;

            case NavigateToType.Multiplayer_Select_Ride:
                {
                    selectionViewController.SetSelection(LevelSelectionType.Endless, SelectionViewController.SelectionType.Ride);
                    NavigationController.PushViewController(selectionViewController, true);
                }
                break;

            case NavigateToType.Multiplayer_Lobby:
                {
                    NavigationController.PushViewController(multiplayerViewController, true);
                }
                break;

			case NavigateToType.DailyChallenge:
				{
					NavigationController.PushViewController(dailyChallengeViewController, true);
				}
				break;

            // These tokens are listed only to share the default branch: the menu itself stays on
            // screen.
            case NavigateToType.Worldmap_From_Game:
            case NavigateToType.Select_Ride_FromPopup:
            default:
                {
                    showTransition = true;

                    if (timedPackView != null && !timedPackView.IsShowing)
                    {
                        timedPackView.ShowButtons();
                    }
                }
                break;
        }

        // reset token
        PlayerData.navigateToToken = NavigateToType.None;

        if (showTransition)
        {
            StartTransitionIn(true);
            Parallax.active = true;
        }
    }

    /// <summary>
    /// Resumes the routing that Start deferred while a promo popup was open.
    /// </summary>
    private void OnPackPopupClosedCallback()
    {
        NavigateToOtherViewControllers();
    }

    /// <summary>
    /// Refreshes every badge and counter on each appearance; the player stats back button is hidden
    /// while the menu shows, and ViewWillDisappear shows it again.
    /// </summary>
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        UpdateTextValues();

        Parallax.active = true;

        if (playerStatsViewController.IsShowingBackButton())
        {
            playerStatsViewController.HideBackButton();
        }

        UpdateUserValues();

        CheckMultiplayerButton();
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // Set before the check below, so the condition there depends only on
        // didCheckDailyLoginOnEnter, and Start's wait loop can also proceed.
        CanShowDailyLogin = true;

        // Clears any input block left from before the menu reappeared.
        SetIgnoreInput(false);

        if (CanShowDailyLogin && !didCheckDailyLoginOnEnter)
        {
            CheckDailyLogin();
            didCheckDailyLoginOnEnter = true;
        }



        if (timedPackView != null && !timedPackView.IsShowing)
        {
            timedPackView.ShowButtons();
        }
    }

    /// <summary>
    /// Writes the watch-video diamond reward to its label only when the integer amount differs from
    /// the cached one, so repeated calls do not rewrite the text. Example: amount 5 with cache -1
    /// sets the text to "5" and the cache to 5; the next call with 5 writes nothing.
    /// </summary>
    private void UpdateTextValues()
    {
        if (textWatchToEarnRewardValue != null)
        {
            DataGeneral dataGeneral = DataSheet.General.GetById("advertisement_watchvideo");

            if (dataGeneral != null && cachedWatchToEarnRewardValue != (int)dataGeneral.rewardData.diamondAmount)
            {
                textWatchToEarnRewardValue.text = dataGeneral.rewardData.diamondAmount.ToString();
                cachedWatchToEarnRewardValue = (int)dataGeneral.rewardData.diamondAmount;
            }
        }
    }

    public override void ViewWillDisappear(bool animated)
    {
        // The back button is restored for the next screen unless the tutorial should play.
        if (playerStatsViewController.IsShowingBackButton() == false && !TutorialManager.ShouldPlayTutorial)
        {
            playerStatsViewController.ShowBackButton();
        }
        
        // Clearing both flags makes the next appearance wait for ViewDidAppear and run the daily
        // login check again.
        CanShowDailyLogin = false;
        didCheckDailyLoginOnEnter = false;
        Parallax.active = false;

        if (levelEditorTeaser != null && levelEditorTeaser.outEffects.Count > 0)
        {
            levelEditorTeaser.Hide();
        }

        // The base call comes last, after this screen's own teardown.
        base.ViewWillDisappear(animated);
    }
    #endregion

    #region Helper Functions

    /// <summary>
    /// The missions badge mirrors completedNewAchievement, which the missions screen clears once it
    /// appears. When both service objects are assigned, the first is always shown and the second
    /// hidden.
    /// </summary>
    private void UpdateUserValues()
    {
        bool completedANewAchievement = PlayerData.Achievements.completedNewAchievement;

        if (objectNewMissions != null)
        {
            objectNewMissions.SetActive(completedANewAchievement);
        }

        if (objectToGooglePlay != null && objectToGameCenter != null)
        {
            objectToGooglePlay.SetActive(true);
            objectToGameCenter.SetActive(false);
        }

        // Called on every refresh, so the ad button's visibility is requested again each time
        // values update.
        UpdateAdAvailability();
    }

    /// <summary>
    /// The teaser is shown through a coroutine each time the object is enabled, but only when it
    /// has in effects to play.
    /// </summary>
    private void OnEnable()
    {
        if (levelEditorTeaser != null && levelEditorTeaser.inEffects.Count > 0)
        {
            StartCoroutine(ShowTeaserDelayedRoutine());
        }
    }

    private IEnumerator ShowTeaserDelayedRoutine()
    {
        // Waits at least one frame before checking PlayerData.
        yield return null;

        // delay a bit until PlayerData is loaded in case it's needed
        while (PlayerData == null)
        {
            yield return null;
        }

        if (levelEditorTeaser != null)
        {
            levelEditorTeaser.Show();
        }
    }

    /// <summary>
    /// The availability request answers through a callback, which sets isAdAvailable and the
    /// button's visibility. The button is checked again inside the callback because the answer may
    /// arrive later. Nothing happens unless the data sheet setting enabled the button in Start.
    /// </summary>
    private void UpdateAdAvailability()
    {
        if (!shouldShowWatchAdForFreeDiamondsButton)
        {
            return;
        }

        if (buttonWatchToEarn != null)
        {
            SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, delegate(bool success)
            {
                isAdAvailable = success;

                if (buttonWatchToEarn != null)
                {
                    buttonWatchToEarn.SetActive(isAdAvailable);
                }
            });
        }
    }

    /// <summary>
    /// Decides which multiplayer button to show. The language gate uses a substring match against
    /// the setting, and an empty setting allows every language. The star threshold defaults to 10.
    /// Example: setting "en,de", current language "en", threshold "15" and 12 stars give the locked
    /// button, the star container and the text "12 / 15".
    /// </summary>
    private void CheckMultiplayerButton()
    {
        string onlyIncludeLanguagesString = DataSheet.Settings.Get("multiplayer_only_use_for_language_region");

        bool includeRegion = false;

        if (string.IsNullOrEmpty(onlyIncludeLanguagesString))
        {
            includeRegion = true;
        }
        else
        {
            includeRegion = onlyIncludeLanguagesString.Contains(TSLocalization.Instance.CurrentLanguage.languageString);
        }
        
        int starAmountNeeded = 10;

        string starAmountNeededString = DataSheet.Settings.Get("multiplayer_amount_of_stars_needed_to_unlock");

        // A non-empty value that fails to parse leaves starsNeeded at 0, so the threshold becomes
        // 0 rather than staying 10.
        if (string.IsNullOrEmpty(starAmountNeededString) == false)
        {
            int starsNeeded;
            int.TryParse(starAmountNeededString, out starsNeeded);
            starAmountNeeded = starsNeeded;
        }

        int currentAmountOfStars = (int)PlayerData.LevelScores.GetTotalLevelStars();

        bool gotEnoughStars = currentAmountOfStars >= starAmountNeeded;

        // An excluded language shows the locked button and the coming soon container with no
        // stars; an included one shows the star container and exactly one of the unlocked or
        // locked buttons.
        objectButtonMultiplayerUnlocked.SetActive(includeRegion ? gotEnoughStars : false);
        objectButtonMultiplayerLocked.SetActive(!includeRegion || !gotEnoughStars);
        objectComingSoonContainer.SetActive(!includeRegion);
        objectStarContainer.SetActive(includeRegion);

        textStarAmountLocked.text = string.Format("{0} / {1}", currentAmountOfStars, starAmountNeeded);
        // The unlocked label repeats the threshold, for example "15 / 15".
        textStarAmountUnlocked.text = string.Format("{0} / {0}", starAmountNeeded);

    }

    /// <summary>
    /// Runs only outside the tutorial and outside a transition. When IncrementDailyLogin returns
    /// true, it resets the rate-app flag, grants the daily bonus and starts the time-limited
    /// offers; otherwise it may show the social connect tease. Called from Start, ViewDidAppear and
    /// OnApplicationFocus.
    /// </summary>
    public void CheckDailyLogin()
    {
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        if (!IsInTransition)
        {
            bool grantedDailyLoginReward = PlayerData.DailyLogins.IncrementDailyLogin();

            if (grantedDailyLoginReward)
            {
                PlayerData.HasSeenUserRateAppToday = false;

                SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.DailyBonus, "Menu", string.Empty, string.Empty);

                DataSheet.CooldownTimes.StartTimeLimitedOffers(true, true);
            }
            else
            {
                CheckForTeaseFacebookConnect();
            }
        }
    }

    private void CheckForTeaseFacebookConnect()
    {
        string launchSceneName = "LaunchScene";

        // While the launch scene is still loaded the tease waits for it to unload, so the popup
        // does not show during the splash.
        if (SceneManager.GetSceneByName(launchSceneName).isLoaded)
        {
            StartCoroutine(WaitForSplashScreenRoutine(ShowTeaseFacebookConnect));
        }
        else
        {
            ShowTeaseFacebookConnect();
        }
    }

    /// <summary>
    /// Shows the connect popup only when the menu is on top, no login token is stored, the device
    /// has a network connection and the tease is off cooldown. The cooldown starts before the popup
    /// opens, so declining still counts. Confirming checks connectivity again and shows an error
    /// popup instead of logging in when offline.
    /// </summary>
    private void ShowTeaseFacebookConnect()
    {
        if (NavigationController.TopViewController != this)
        {
            return;
        }

        if (string.IsNullOrEmpty(PlayerData.LoginToken) == false)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (PlayerData.CooldownTimes.IsOnCooldown("facebook_tease"))
        {
            return;
        }

        PlayerData.CooldownTimes.SetCooldownUtcNow("facebook_tease");

        PopupUtil.Show("FacebookConnectRewardPreview", true,
        () =>
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupUtil.Show("error_nointernet", true);

                return;
            }

            SocialNetwork.LoginToNetwork(TSSocialNetwork.Facebook);
        }, () => { });
    }

    /// <summary>
    /// Polls every 0.1 seconds of real time until the launch scene is no longer loaded, then
    /// invokes the callback if one was given.
    /// </summary>
    private IEnumerator WaitForSplashScreenRoutine(Action callback)
    {
        string launchSceneName = "LaunchScene";

        Scene launchScene = SceneManager.GetSceneByName(launchSceneName);

        while (launchScene.isLoaded)
        {
            yield return CoroutineUtil.WaitForSecondsRealtime(0.1f);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Toggles the overlay only when its state changes. Blocking also starts a 5-second countdown
    /// that Update runs down, so a callback that never returns locks the menu for about 5 seconds
    /// at most.
    /// </summary>
    private void SetIgnoreInput(bool shouldIgnoreInput)
    {
        if (objectInputblockOverlay != null)
        {
            if (objectInputblockOverlay.activeSelf != shouldIgnoreInput)
            {
                objectInputblockOverlay.SetActive(shouldIgnoreInput);
            }
        }

        currentCooldownIgnoreInput = shouldIgnoreInput ? 5.0f : 0;
        ignoreButtons = shouldIgnoreInput;
    }

    /// <summary>
    /// Unscaled time keeps the countdown running while the time scale is zero; once it reaches zero
    /// or below, the block is lifted.
    /// </summary>
    private void Update()
    {       
        if (ignoreButtons)
        {
            if (currentCooldownIgnoreInput > 0)
            {
                currentCooldownIgnoreInput -= Time.unscaledDeltaTime;
            }
            else
            {
                SetIgnoreInput(false);
            }
        }
    }
    #endregion

    #region Delegate Functions

    public void OnCharacterSelectButtonClick()
    {
        if (ignoreButtons)
            return;

        // must be none as we want to go the world map screen only
        selectionViewController.SetSelection(LevelSelectionType.None, SelectionViewController.SelectionType.Character);
        NavigationController.PushViewController(selectionViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    public void OnRideSelectButtonClick()
    {
        if (ignoreButtons)
            return;

        // must be none as we want to go the world map screen only
        selectionViewController.SetSelection(LevelSelectionType.None, SelectionViewController.SelectionType.Ride);
        NavigationController.PushViewController(selectionViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    public void OnStoreButtonClick()
    {
        if (ignoreButtons)
            return;

        NavigationController.PushViewController(storeViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    /// <summary>
    /// Unlike the other push handlers, this one leaves the timed pack view as it is.
    /// </summary>
    public void OnPlayButtonClick()
    {
        if (ignoreButtons)
            return;

        NavigationController.PushViewController(levelSelectionViewController, true);
    }

	public void OnOpenLevelCreatorButtonClick()
	{
		if (ignoreButtons)
			return;

		NavigationController.PushViewController(levelCreatorCreateViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    /// <summary>
    /// Resets the selected world and level to 0 before opening ride selection in Endless mode.
    /// </summary>
    public void OnEndlessModeButtonClick()
    {
        if (ignoreButtons)
            return;

        PlayerData.selectedLevelIndex = 0;
        PlayerData.selectedWorldIndex = 0;

        selectionViewController.SetSelection(LevelSelectionType.Endless, SelectionViewController.SelectionType.Ride);
        NavigationController.PushViewController(selectionViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    public void OnDailyChallengeModeButtonClick()
    {
        if (ignoreButtons)
            return;

        // Nothing happens if no daily challenge screen is assigned.
        if (dailyChallengeViewController == null)
            return;

        NavigationController.PushViewController(dailyChallengeViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    public void OnMultiplayerModeButtonClick()
    {
        if (ignoreButtons)
            return;

        NavigationController.PushViewController(multiplayerViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    public void OnSettingsButtonClick()
    {
        if (ignoreButtons)
            return;

        NavigationController.PushViewController(settingsViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    /// <summary>
    /// Blocks input while signing in and loading achievements. The achievements UI opens after
    /// loading whatever success flags the callbacks report, and input is released there or by the
    /// 5-second timeout.
    /// </summary>
    public void OnSocialButtonClick()
    {
        if (ignoreButtons)
            return;

        SetIgnoreInput(true);

        if (Social.localUser.authenticated == false)
        {
            Singleton<SocialAuth>.Instance.Authenticate(true, (bool authSuccess) =>
            {
                AchievementUtil.LoadAchievements(false, (bool loadSuccess) =>
                {
                    Social.ShowAchievementsUI();
                    SetIgnoreInput(false);
                });
            });
        }
        else
        {
            Social.ShowAchievementsUI();
            SetIgnoreInput(false);
        }

    }

    /// <summary>
    /// Input stays blocked until the ad call reports back or the timeout expires.
    /// </summary>
    public void OnMoreAppsButtonClick()
    {
        if (ignoreButtons)
            return;

        SetIgnoreInput(true);

        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.MoreApps, delegate(bool ok)
        {
            SetIgnoreInput(false);
        });

    }

    public void OnMissionsButtonClick()
    {
        if (ignoreButtons)
            return;

        NavigationController.PushViewController(missionsViewController, true);

        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    /// <summary>
    /// Blocks input and hides the button. The ad is shown only if the last availability check
    /// succeeded; otherwise nothing calls back, and the block lasts until Update's 5-second
    /// timeout.
    /// </summary>
    public void OnWatchVideoButtonClick()
    {
        if (ignoreButtons)
            return;

        SetIgnoreInput(true);

        if (isAdAvailable)
        {
            FabricEvents.LogShowVideoAdEvent("Diamonds Button ( Main Menu Screen )");
            SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnWatchedVideoAd);
        }

        if (buttonWatchToEarn != null)
        {
            buttonWatchToEarn.SetActive(false);
        }
    }

    /// <summary>
    /// A successful view grants the video reward and marks the ad unavailable. UpdateUserValues
    /// then requests availability again, which may bring the button back.
    /// </summary>
    private void OnWatchedVideoAd(bool success)
    {
        if (success)
        {
			SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Video, "Menu", "ad_watchToEarn_MainMenu", string.Empty);

            isAdAvailable = false;
        }

        SetIgnoreInput(false);

        UpdateUserValues();
    }

    /// <summary>
    /// On regaining focus this releases the input block and runs CheckDailyLogin outside a
    /// transition. That call is not limited by didCheckDailyLoginOnEnter, so it runs on every focus
    /// gain. When the ad button is enabled, it also rechecks ad availability after a short delay.
    /// </summary>
    private void OnApplicationFocus(bool isFocused)
    {
        if (isFocused)
        {
            SetIgnoreInput(false);

            if (!IsInTransition)
            {
                CheckDailyLogin();
            }

            if (!shouldShowWatchAdForFreeDiamondsButton)
            {
                return;
            }

            StartCoroutine(ReFocusAdAvailable());
        }
    }

    /// <summary>
    /// Outside the tutorial, back on the root menu quits the application; it is ignored while input
    /// is blocked.
    /// </summary>
    public override void Back()
    {
        if (ignoreButtons)
            return;

        if (TutorialManager.TutorialState == TutorialState.NONE)
        {
            Application.Quit();
        }
    }

    private IEnumerator ReFocusAdAvailable()
    {
        // Waits half a second of real time after focus returns before requesting availability
        // again.
        yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);

        UpdateAdAvailability();
    }

    #endregion
}

/*
 * Runs the world map screen. When the view appears, it reads one-shot navigation tokens kept on
 * the player data and then pushes the store or the character selection, or moves to the next level
 * node. With no token set, it offers the timed pack and a pack tease instead. Level node taps
 * arrive through OnLevelNodeSelected, which stores the chosen level and pushes the fitting screen
 * for locked or unlocked nodes. Chest views and slots are refreshed together and told whether a
 * rewarded video can be shown. The ignoreButtons flag is set when a popup or back navigation
 * starts and cleared in ViewDidAppear.
 */
using UnityEngine;
using System;
using System.Collections;
using FENRIREX;
using System.Collections.Generic;
using System.Linq;
using SpilGames.Unity.Base.SDK;
using CodeStage.AntiCheat.ObscuredTypes;

public sealed class LevelSelectionViewController : TSViewController
{
    [SerializeField]
    LevelSelectViewController levelSelectViewController;

    [SerializeField]
    StoreViewController storeViewController;

    [SerializeField]
    SelectionViewController selectionViewController;

    [SerializeField]
    TSEffectsGroup effectIn, effectOut;
    /// <summary>
    /// True between playing effectIn and playing effectOut, so OnEnable and ViewWillDisappear each
    /// play their effect at most once per show/hide cycle.
    /// </summary>
    bool isShowingBottomUI;

    [SerializeField]
    TimeChestView timeChestView;

    [SerializeField]
    RaceChestView raceChestView;

    [SerializeField]
    TimeAdChestView adChestView;

    [SerializeField]
    IAPStoreView storeIAPPopupView;

    [SerializeField]
    IAPInstantBuyCurrencyPopupView buyDiamondPopupView;

    [SerializeField]
    IAPUnlockAllWorldsView unlockAllWorldsViewController;

    [SerializeField]
    IAPPackView packIAPPopupView;

    [SerializeField]
    LimitedTimeOfferView timedPackView;

    [SerializeField]
    List<ChestSlotView> chestSlots = new List<ChestSlotView>();
    /// <summary>
    /// Created once in ViewWillAppear and kept, so ViewWillDisappear can check whether the stats
    /// bar still holds this view's handler.
    /// </summary>
    Action externalBackButtonAction;

    /// <summary>
    /// Last answer from the rewarded-video check, passed on to the early-unlock screen.
    /// </summary>
    bool isAdAvailable;
    bool isRequestingAnAd;
    bool ignoreButtons; // navigating to another page

    PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }
    GameController GameController
    {
        get { return GameController.Instance; }
    }

    string previousSelectedRideIdentifier;

    /// <summary>
    /// Set when a level popup starts and reset in ViewWillAppear; while true, ViewWillDisappear
    /// leaves the world map shown and ShowTimeOffer does nothing.
    /// </summary>
    public bool IsShowingPopup
    {
        get;
        private set;
    }

    void Start()
    {
        UpdateUserValues();
    }

    /// <summary>
    /// Registers this view's back handler with the stats bar each time the view shows, and
    /// refreshes the chest values.
    /// </summary>
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = OnExternalBackButtonClick;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;
        UpdateUserValues();
        IsShowingPopup = false;
    }

    void OnEnable()
    {
        // The intro effect is skipped while either token is pending, because ViewDidAppear
        // consumes those tokens and may push another screen right away.
        if (!isShowingBottomUI && PlayerData.navigateToTokenTwo == NavigateToType.None && PlayerData.navigateToToken == NavigateToType.None)
        {
            if (effectIn != null)
            {
                effectIn.Play();
            }
            isShowingBottomUI = true;
        }

        // Each subscription here has a matching unsubscribe in OnDisable, so handlers do not pile
        // up across enable cycles.
        for (int i = 0; i < chestSlots.Count; i++)
        {
            var chestSlot = chestSlots[i];
            if (chestSlot != null)
            {
                chestSlot.OnUserHasWatchedAd += OnHasWatchedAd;
            }
        }
        if (adChestView != null)
        {
            adChestView.OnUserHasWatchedAd += OnHasWatchedAd;
        }

        StartCoroutine(CheckAdAvailability());
        GameController.Instance.onSkinShouldReload += OnSkinShouldReload;
    }

    /// <summary>
    /// Marks the ad as gone at once, then queries again. The coroutine starts only on an active
    /// object, since Unity cannot start coroutines on an inactive one.
    /// </summary>
    void OnHasWatchedAd()
    {
        isAdAvailable = false;
        if (gameObject.activeSelf)
        {
            StartCoroutine(CheckAdAvailability());
        }
    }

    void OnDisable()
    {
        // The singleton is null-checked because it may already be gone when this object is
        // disabled.
        if (GameController.Instance != null)
        {
            GameController.Instance.onSkinShouldReload -= OnSkinShouldReload;
        }

        for (int i = 0; i < chestSlots.Count; i++)
        {
            var chestSlot = chestSlots[i];
            if (chestSlot != null)
            {
                chestSlot.OnUserHasWatchedAd -= OnHasWatchedAd;
            }
        }
        if (adChestView != null)
        {
            adChestView.OnUserHasWatchedAd -= OnHasWatchedAd;
        }
    }

    void OnSkinShouldReload()
    {
        UpdateUserValues();
    }
    /// <summary>
    /// Waits half a second in real time, unaffected by timeScale, then asks the ads SDK for a
    /// rewarded video. The callback pushes the same result to every non-null slot and to the ad
    /// chest.
    /// </summary>
    IEnumerator CheckAdAvailability()
    {
        yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);

        SpilAds.RequestAvailable(enumAdType.RewardVideo, (success) =>
        {
            isAdAvailable = success;
            for (int i = 0; i < chestSlots.Count; i++)
            {
                var chestSlot = chestSlots[i];
                if (chestSlot == null)
                {
                    continue;
                }
                chestSlot.SetIsVideoAvailable(isAdAvailable);
            }
            if (adChestView != null)
            {
                adChestView.SetAdAvailable(isAdAvailable);
            }
        });
    }

    public override void ViewWillDisappear(bool animated)
    {
        // The handler is cleared only if it is still this view's, so one registered by the next
        // view is not wiped.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        base.ViewWillDisappear(animated);
        if (isShowingBottomUI)
        {
            if (effectOut != null)
            {
                effectOut.Play();
            }
            isShowingBottomUI = false;
        }

        // While a popup from this screen is being pushed over it, the world map stays visible
        // underneath.
        if (!IsShowingPopup)
        {
            GameController.Instance.HideWorldmapView();
        }

        if (timeChestView != null)
        {
            timeChestView.ViewWillDisappear();
        }
        if (raceChestView != null)
        {
            raceChestView.ViewWillDisappear();
        }
        if (adChestView != null)
        {
            adChestView.ViewWillDisappear();
        }

        foreach (var chestSlot in chestSlots)
        {
            if (chestSlot == null)
            {
                continue;
            }
            chestSlot.ViewWillDisappear();
        }
    }

    /// <summary>
    /// Polls once per frame until the level selections are loaded and the world controller is
    /// initialised, and only then unlocks level 2.
    /// </summary>
    IEnumerator UnlockSecondTutorialLevelRoutine()
    {
        while (!WorldController.HasWorldLevelselectionsLoaded())
        {
            yield return null;
        }
        while (!WorldController.Instance.IsInitialised)
        {
            yield return null;
        }

        WorldController.Instance.UnlockLevel(2);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        // Taps and back presses work again once the incoming transition has finished.
        ignoreButtons = false;
        GameController.Instance.ShowWorldmapView();

        // Tutorial state 6 shows step 7 and unlocks level 2 for the next tutorial tap. Clearing
        // navigateToTokenTwo means the chain below acts only on a Store token or falls to the last
        // branch.
        if (TutorialManager.TutorialState == 6) // touch first level node
        {
            TutorialManager.Instance.ShowStep("step_7", 7);
            StartCoroutine(UnlockSecondTutorialLevelRoutine());
            PlayerData.navigateToTokenTwo = NavigateToType.None;
        }

        // Opacity is forced back to 1 after any token-driven branch; in those cases OnEnable
        // skipped effectIn because a token was pending.
        bool needsToResetAlpha = false;
        // The Store token is checked first and wins. navigateToTokenTwo is left untouched and is
        // handled on a later appearance.
        if (PlayerData.navigateToToken == NavigateToType.Store)
        {
            PlayerData.navigateToToken = NavigateToType.None;
            NavigationController.PushViewController(storeViewController);
            needsToResetAlpha = true;
            if (timedPackView != null)
            {
                timedPackView.Hide();
            }
        }
        else if (PlayerData.navigateToTokenTwo == NavigateToType.Select_Character)
        {
            PlayerData.navigateToTokenTwo = NavigateToType.None;
            selectionViewController.SetSelection(LevelSelectionType.Normal, SelectionViewController.SelectionType.Character);
            NavigationController.PushViewController(selectionViewController);
            needsToResetAlpha = true;
            if (timedPackView != null)
            {
                timedPackView.Hide();
            }
        }
        else if (PlayerData.navigateToTokenTwo == NavigateToType.Select_Ride)
        {
            PlayerData.navigateToTokenTwo = NavigateToType.None;
            // Returning from a tryout session only clears that flag and does not advance to the
            // next node.
            if (PlayerData.TryOuts.IsComingBackFromTryoutSession)
            {
                PlayerData.TryOuts.IsComingBackFromTryoutSession = false;
            }
            else
            {
                StartCoroutine(GoToNextLevelRoutine());
            }
            needsToResetAlpha = true;
        }
        else if (PlayerData.navigateToTokenTwo == NavigateToType.Select_Ride_FromPopup)
        {
            PlayerData.navigateToTokenTwo = NavigateToType.None;
            if (PlayerData.TryOuts.IsComingBackFromTryoutSession)
            {
                PlayerData.TryOuts.IsComingBackFromTryoutSession = false;
            }
            else
            {
                StartCoroutine(GoToNextLevelRoutine());
            }
            needsToResetAlpha = true;
        }
        else
        {
            // While a preview popup is showing, both offers are held back; OnPackPreviewClosed
            // runs them later.
            if (!PromoScreenShower.IsShowingPreviewPopup)
            {
                CheckToShowWorldmapTease();
                ShowTimeOffer();
            }

            // Coming back from a game advances the map to the next node.
            if (PlayerData.navigateToTokenTwo == NavigateToType.Worldmap_From_Game)
            {
                PlayerData.navigateToTokenTwo = NavigateToType.None;
                StartCoroutine(GoToNextLevelRoutine());
            }
        }

        if (needsToResetAlpha)
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = 1f;
            }
        }
    }

    /// <summary>
    /// Shows the pack tease only outside the tutorial, when its cooldown has run out, and when the
    /// configured pack is set and not yet bought. The cooldown is set and saved before the popup
    /// shows, so the tease will not repeat until the cooldown expires, even if the app quits.
    /// </summary>
    void CheckToShowWorldmapTease()
    {
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        if (PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown("worldmap_pack_tease") > 0)
        {
            return;
        }

        if (packIAPPopupView != null)
        {
            var worldPackId = DataSheet.Settings.GetInt("worldmap_pack_after_one_day");
            // A setting of -1 or int.MinValue makes the method return without showing anything.
            if (worldPackId == -1 || worldPackId == int.MinValue)
            {
                return;
            }

            if (!PlayerData.Packs.DidBuyPack(worldPackId))
            {
                PlayerData.CooldownTimes.SetCooldownUtcNow("worldmap_pack_tease");
                GameController.SavePlayerData(false, null);
                packIAPPopupView.ShowPurchaseButton(worldPackId, false, true);
            }
        }
    }

    /// <summary>
    /// Polls once per frame for loaded selections, then for a non-null controller, then for
    /// initialisation, and only then selects and unlocks the next node.
    /// </summary>
    IEnumerator GoToNextLevelRoutine()
    {
        while (!WorldController.HasWorldLevelselectionsLoaded())
        {
            yield return null;
        }

        while (WorldController.Instance == null)
        {
            yield return null;
        }

        while (!WorldController.Instance.IsInitialised)
        {
            yield return null;
        }
        WorldController.Instance.SelectAndUnlockNextNode();
    }

    void ShowTimeOffer()
    {
        if (timedPackView == null)
        {
            return;
        }

        if (timedPackView.IsShowing)
        {
            return;
        }

        // Shown only when no token is set or the token is Worldmap.
        if (PlayerData.navigateToToken != NavigateToType.None && PlayerData.navigateToToken != NavigateToType.Worldmap)
        {
            return;
        }

        if (IsShowingPopup)
        {
            return;
        }

        timedPackView.ShowButtons();
    }

    /// <summary>
    /// Runs the two checks that ViewDidAppear skips while a preview popup is up, here in reverse
    /// order.
    /// </summary>
    public void OnPackPreviewClosed()
    {
        ShowTimeOffer();
        CheckToShowWorldmapTease();
    }

    /// <summary>
    /// Refreshes the time, ad and race chest views. Each check is null-guarded, so an unassigned
    /// view is skipped.
    /// </summary>
    void UpdateUserValues()
    {
        if (timeChestView != null)
        {
            timeChestView.UpdateValues();
        }
        if (adChestView != null)
        {
            adChestView.UpdateValues();
        }
        if (raceChestView != null)
        {
            raceChestView.UpdateValues();
        }

        foreach (var chestSlot in chestSlots)
        {
            if (chestSlot == null)
            {
                continue;
            }
            chestSlot.ViewWillDisappear();
        }
    }

    /// <summary>
    /// The guards run in order: world not ready, wrong tutorial node, navigation already under way,
    /// or a transition in progress. For example, in tutorial state 7, tapping level 3 returns at
    /// once, while tapping level 2 swaps step 7 for step 9.
    /// </summary>
    public void OnLevelNodeSelected(WorldLevelNode levelNode, bool instant, bool showPopup)
    {
        int selectedLevelId = levelNode.Identifier;

        if (!WorldController.Instance.IsInitialised)
        {
            return;
        }

        if (TutorialManager.TutorialState == 7) // touch second level node
        {
            if (selectedLevelId != 2)
            {
                return;
            }
        }

        // ignoreButtons blocks a tap here only when the stored level index is 0.
        if (ignoreButtons && PlayerData.selectedLevelIndex == 0)
        {
            return;
        }

        if (NavigationController == null || NavigationController.IsInTransition)
        {
            return;
        }

        if (selectedLevelId == 2 && TutorialManager.TutorialState == 7)
        {
            TutorialManager.Instance.HideStep("step_7");
            TutorialManager.Instance.ShowStep("step_9", 9);
        }

        // A locked node does not change the stored selection, so the last playable level stays
        // selected.
        bool selectedNodeIsLocked = levelNode.Locked;
        int selectedWorldId = DataSheet.Levels.GetWorldIndexForLevelIndex(selectedLevelId);

        if (!selectedNodeIsLocked)
        {
            PlayerData.selectedLevelIndex = selectedLevelId;
            PlayerData.selectedWorldIndex = selectedWorldId;
        }

        // With showPopup false, the tap only records the selection.
        if (!showPopup)
        {
            return;
        }

        // Both flags are set before any push, so ViewWillDisappear keeps the map shown and further
        // back presses are ignored.
        ignoreButtons = true;
        IsShowingPopup = true;

        // An instant tap pushes now; otherwise the same choice is made after a half-second delay.
        if (instant)
        {
            if (selectedNodeIsLocked)
            {
                if (NeedsToShowUnlockAllWorldsViewController(selectedWorldId))
                {
                    ShowUnlockAllWorldsViewController();
                }
                else
                {
                    levelSelectViewController.SetValuesEarlyUnlockScreen(isAdAvailable, selectedLevelId, OnHasWatchedAd);
                    NavigationController.PushViewController(levelSelectViewController);
                }
            }
            else
            {
                NavigateToRideSelectForNormalLevel();
            }
        }
        else
        {
            StartCoroutine(ShowPopupDelayedRoutine(selectedNodeIsLocked, selectedLevelId));
        }
    }

    /// <summary>
    /// Waits in scaled time, then checks the transition state and the world index again, because
    /// either may have changed during the delay. If a transition is running, the coroutine ends
    /// without pushing.
    /// </summary>
    IEnumerator ShowPopupDelayedRoutine(bool selectedNodeIsLocked, int selectedLevelId)
    {
        yield return CoroutineUtil.WaitForSeconds(0.5f);
        if (NavigationController == null || NavigationController.IsInTransition)
        {
            yield break;
        }

        int worldId = DataSheet.Levels.GetWorldIndexForLevelIndex(selectedLevelId);

        if (selectedNodeIsLocked)
        {
            if (NeedsToShowUnlockAllWorldsViewController(worldId))
            {
                ShowUnlockAllWorldsViewController();
            }
            else
            {
                levelSelectViewController.SetValuesEarlyUnlockScreen(isAdAvailable, selectedLevelId, OnHasWatchedAd);
                NavigationController.PushViewController(levelSelectViewController);
            }
        }
        else
        {
            NavigateToRideSelectForNormalLevel();
        }
    }

    /// <summary>
    /// Hides the map before pushing ride selection with the Normal type. NavigateToRideSelect below
    /// uses the None type and leaves the map as it is.
    /// </summary>
    void NavigateToRideSelectForNormalLevel()
    {
        if (NavigationController == null || NavigationController.IsInTransition)
        {
            return;
        }
        GameController.Instance.HideWorldmapView();
        selectionViewController.SetSelection(LevelSelectionType.Normal, SelectionViewController.SelectionType.Ride);
        NavigationController.PushViewController(selectionViewController);
        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    public void NavigateToRideSelect()
    {
        if (NavigationController == null || NavigationController.IsInTransition)
        {
            return;
        }
        selectionViewController.SetSelection(LevelSelectionType.None, SelectionViewController.SelectionType.Ride);
        NavigationController.PushViewController(selectionViewController);
        if (timedPackView != null)
        {
            timedPackView.Hide();
        }
    }

    /// <summary>
    /// With an instant-buy popup assigned, a cost of 1850 or less while the limited_offer_diamonds
    /// cooldown runs shows the limited-offer IAP popup instead. For example, a cost of 1000 on
    /// cooldown shows the limited offer, while 2000 shows the instant-buy popup. Without that
    /// popup, the store opens, auto-navigated to index 0.
    /// </summary>
    public void OnGoToStoreDiamonds(int diamondCost)
    {
        if (buyDiamondPopupView != null)
        {
            string store_IAP_By_LimitedOffeyKey = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");
            var disableButton = (storeIAPPopupView != null && diamondCost <= 1850 && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds"));
            if (disableButton)
            {
                storeIAPPopupView.ShowPurchaseButton(store_IAP_By_LimitedOffeyKey, true);
            }
            else
            {
                buyDiamondPopupView.Show(diamondCost, false);
            }
        }
        else
        {
            if (ignoreButtons)
            {
                return;
            }
            if (NavigationController == null || NavigationController.IsInTransition || storeViewController == null)
            {
                return;
            }
            storeViewController.SetAutoNavigateTo(0);
            NavigationController.PushViewController(storeViewController, true);
        }
    }

    void ShowUnlockAllWorldsViewController()
    {
        if (unlockAllWorldsViewController != null)
        {
            NavigationController.PushViewController(unlockAllWorldsViewController);
        }
    }

    /// <summary>
    /// Returns true only when both worlds 2 and 3 report -1 earned stars, the tapped world is 2 or
    /// 3, and the language setting allows it. An empty setting allows every language, "-1" allows
    /// none, and a fallback language is refused. Otherwise the current language string is matched
    /// as a substring: with "en,de" and current "de", the result is true.
    /// </summary>
    bool NeedsToShowUnlockAllWorldsViewController(int worldId)
    {
        bool popupNotShown = PlayerData.LevelScores.GetEarnedStarsForWorld(2) == -1 && PlayerData.LevelScores.GetEarnedStarsForWorld(3) == -1;
        bool isWorldTwoOrThreeSelected = worldId == 2 || worldId == 3;

        bool languageIsAvailable = false;
        string unlockAllWorldsLanguages = DataSheet.Settings.Get("unlock_all_worlds_popup_available_for_language");
        if (string.IsNullOrEmpty(unlockAllWorldsLanguages))
        {
            languageIsAvailable = true;
        }
        else if (unlockAllWorldsLanguages == "-1")
        {
            languageIsAvailable = false;
        }
        else
        {
            if (TSLocalization.Instance.IsFallbackLanguage)
            {
                languageIsAvailable = false;
            }
            else
            {
                languageIsAvailable = unlockAllWorldsLanguages.Contains(TSLocalization.Instance.CurrentLanguage.languageString);
            }
        }

        return popupNotShown && isWorldTwoOrThreeSelected && languageIsAvailable;
    }

    /// <summary>
    /// Regaining focus runs the rewarded-video check again.
    /// </summary>
    void OnApplicationFocus(bool isFocused)
    {
        if (isFocused)
        {
            StartCoroutine(CheckAdAvailability());
        }
    }

    /// <summary>
    /// Ignored during the tutorial and while a navigation is already under way. The flag is set
    /// before the pop, so a second press before the next ViewDidAppear does nothing.
    /// </summary>
    void OnExternalBackButtonClick()
    {
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }
        if (ignoreButtons)
        {
            return;
        }
        ignoreButtons = true;
        NavigationController.PopViewController(true);
    }

    /// <summary>
    /// Follows the same tutorial and repeat-press rules as the external back button, but hands the
    /// pop to the base class.
    /// </summary>
    public override void Back()
    {
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }
        if (ignoreButtons)
        {
            return;
        }
        ignoreButtons = true;
        base.Back();
    }
}

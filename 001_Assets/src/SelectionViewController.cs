/*
 * Runs a selection screen where the player browses character and ride skins, buys or tries them
 * out, upgrades their stats and opens IAP packs. A tab bar sets selectionType. SwitchSelectionView
 * then slides the left and right panels in or out through the effect groups and reloads the table.
 * DidSelect takes a chosen selectable, stores it in currentVisualData and
 * currentPlayerSelectableUnlock, and loads its asset through PreviewSkin. UpdateUserValues then
 * rebuilds the panels and buy buttons from those two fields. Rewarded-video availability arrives
 * asynchronously through RequestAvailableResponse, and the IsVideoAvailable setter passes it on to
 * every dependent view. Purchases, try-outs and plain selections all end in Select, which equips
 * currentViewingSkinIdentifier and saves player data.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hooks into the navigation stack through the ViewWillAppear, ViewWillDisappear and Back
/// overrides, and reaches player and sheet data through GameController's static accessors.
/// </summary>
public sealed class SelectionViewController : TSViewController
{
    private const int MaximumUpgradeLevel = 10;

    #region Variables - Public / Serializable

    [Header("External elements")]
    [SerializeField] private SelectableTableViewHandler tableView;
    [SerializeField] private StoreViewController storeViewController;
    [SerializeField] private TabBarMenuHandler tabBarMenuHandler;
    /// <summary>
    /// Overlay for an IAP pack. Its IsShowing state decides whether the side panels are reset when
    /// it closes and whether ad availability is re-queried on focus.
    /// </summary>
    [SerializeField] private IAPPackView iapPackView;
    [SerializeField] private SelectionBoostView selectionBoostView;
    [SerializeField] private SelectionRecommendedBoostView recommendedBoostView;
    [SerializeField] private IAPInstantBuyCurrencyPopupView instantBuyCurrencyPopupView;
    [SerializeField] public TryOutOfferPopup tryOutOfferPopup;
    [SerializeField] private PackPreviewViewController packPreviewView;
    [SerializeField] private IAPStoreView storeIAPPopupView;

    [Header("Left Panel")]
    [SerializeField] private Text textSelectedName;
    [SerializeField] private RecommendedStatBlocksController recommendedStatBlocksController;

    [Header("Right Panel")]
    [SerializeField] private GameObject objectStartView;
    [SerializeField] private GameObject objectButtonsView;
    [SerializeField] private Text textSelectedLevelName;
    [SerializeField] private SelectionRecommendedDisplay selectionCharacterDisplay;
    [SerializeField] private SelectionRecommendedDisplay selectionRideDisplay;
    [SerializeField] private SelectionStartController selectionStartController;

    [Space()]
    [SerializeField] private ButtonContainer buttonContainerGoldDiamondBuySkin;

    /// <summary>
    /// Diamond-only variant, active under the same conditions except that the gold unlock level has
    /// not been reached or is -1.
    /// </summary>
    [SerializeField] private ButtonContainer buttonContainerOnlyDiamondBuySkin;

    /// <summary>
    /// Explains at which player level the gold price unlocks; hidden when goldUnlockLevel is -1.
    /// </summary>
    [SerializeField] private Text diamondButtonUnlockText;
    [SerializeField] private Text diamondButtonUnlockLevelText;

    [SerializeField] private Text textIAPBuySkin;
    [SerializeField] private Text textWatchVideoForReward;
    [SerializeField] private GameObject objectTryOutVideoSkin;
    [SerializeField] private GameObject buttonContainerIAPBuySkin;
    [SerializeField] private GameObject objectWatchVideoForReward;

    [SerializeField] private TryOutRecommandedRideOrCharacterPopup tryOutRecommandedRideOrCharacterPopup;

    [Header("Panel Effects")]
    [SerializeField] private List<TSEffectsGroup> panelLeftInEffectGroups = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> panelLeftOutEffectGroups = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> panelRightInEffectGroups = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> panelRightOutEffectGroups = new List<TSEffectsGroup>();

    [Header("Misc")]
    [SerializeField] private List<GameObject> controllerTableIcons = new List<GameObject>();

    #endregion

    #region Variables - Private

    /// <summary>
    /// Set by a tab change so OnDisable leaves the tab bar visible; SwitchSelectionView clears it
    /// again.
    /// </summary>
    private bool isTransitioningToOtherTab = false;
    /// <summary>
    /// Records whether the left panel's In effects were the last ones played; every animation path
    /// reads and updates it so effects are not played twice in a row.
    /// </summary>
    private bool isShowingPanelLeft = false;
    private bool isShowingPanelRight = false;
    /// <summary>
    /// False only on the IAPPack tab, where the left stats panel has nothing to show.
    /// </summary>
    private bool shouldShowPanelLeft = false;
    /// <summary>
    /// Passed to the recommended displays and boost view; when true, declining the recommended
    /// boost starts the level only if canStartGame is true.
    /// </summary>
    private bool onlyUseRideAsRecommendedStat = false;
    /// <summary>
    /// Identifier whose asset is currently loaded for preview. PreviewSkin uses it to unload the
    /// previous asset, and purchases, try-outs and Select act on it.
    /// </summary>
    private string currentViewingSkinIdentifier = null;
    /// <summary>
    /// Remembers the last locked item logged to analytics so repeated taps on the same locked item
    /// log once; cleared on every ViewWillAppear.
    /// </summary>
    private string lastSelectedLockedName;

    private DataSelectable currentVisualData = null;
    /// <summary>
    /// Null means the player does not own currentVisualData; ownership checks and stat views rely
    /// on this.
    /// </summary>
    private PlayerSelectableUnlock currentPlayerSelectableUnlock = null;

    /// <summary>
    /// Created once so the same delegate instance is assigned to
    /// PlayerStatsViewController.CurrentBackAction and later compared against it in OnDisable.
    /// </summary>
    private Action externalBackButtonAction = null;

    /// <summary>
    /// Guards the appear and disappear effects so a repeated appear or disappear call does not
    /// replay them.
    /// </summary>
    private bool isShowing = false;
    /// <summary>
    /// Kept so a new tab switch can stop the previous panel animation before starting another.
    /// </summary>
    private Coroutine playPanelsOutAndInRoutine = null;

    [SerializeField] private GameObject objectPurchasingOverlay;

    private bool isVideoAvailable = false;

    /// <summary>
    /// Mirrors tryOutOfferPopup.IsShowing each frame in Update. While it is still true just after
    /// the popup closes, Back does nothing, so one back press cannot both close the popup and leave
    /// the screen.
    /// </summary>
    bool ignoreButtonsTryOut = false;
    #endregion

    #region Properties

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public SelectionType selectionType { get; private set; }
    public LevelSelectionType selectedLevelType { get; private set; }

    private PreviewModeHandler PreviewModeHandler { get { return SingleSceneSingleton<LevelManager>.Instance.PreviewModeHandler; } }

    /// <summary>
    /// False only when the skin is owned and no level is selected. Example: an owned ride with
    /// level type None hides the right panel; the same ride with a Normal level shows it.
    /// </summary>
    private bool ShouldShowPanelRight { get { return !(PlayerOwnsSelectable && selectedLevelType == LevelSelectionType.None); } }

    /// <summary>
    /// A skin counts as owned while it is the active try-out, so try-out skins show the start view
    /// instead of buy buttons.
    /// </summary>
    private bool PlayerOwnsSelectable { get { return (currentPlayerSelectableUnlock != null || PlayerData.TryOuts.CurrentTryingOutIdentifier == currentViewingSkinIdentifier); } }

    #endregion

    #region Methods - Unity

    /// <summary>
    /// Gives the start controller a back reference before any display update reaches it.
    /// </summary>
    void Awake()
    {
        if (selectionStartController != null)
        {
            selectionStartController.Init(this);
        }
    }

    /// <summary>
    /// Rewinds the In tweens and marks both panels hidden on a fresh appearance so the next
    /// PlayPanelsOutAndIn plays them from their start.
    /// </summary>
    public override void ViewWillAppear(bool animated)
    {
        lastSelectedLockedName = string.Empty;
        if (!isShowing)
        {
            isShowingPanelLeft = false;
            isShowingPanelRight = false;

            for (int i = 0; i < panelLeftInEffectGroups.Count; i++)
            {
                panelLeftInEffectGroups[i].ResetTweensManual();
            }
            for (int i = 0; i < panelRightInEffectGroups.Count; i++)
            {
                panelRightInEffectGroups[i].ResetTweensManual();
            }
            isShowing = true;
        }
        base.ViewWillAppear(animated);
    }

    /// <summary>
    /// Plays Out effects only for panels currently shown, and clears isShowing so the next
    /// ViewWillAppear resets the panels again.
    /// </summary>
    public override void ViewWillDisappear(bool animated)
    {
        if (isShowing)
        {
            isShowing = false;
            if (isShowingPanelLeft)
            {
                for (int i = 0; i < panelLeftOutEffectGroups.Count; i++)
                {
                    panelLeftOutEffectGroups[i].Play(true);
                }
            }
            if (isShowingPanelRight)
            {
                for (int i = 0; i < panelRightOutEffectGroups.Count; i++)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }
            }
            tableView.PlayOutEffect();
        }

        base.ViewWillDisappear(animated);
    }

    /// <summary>
    /// Reads stat slot 1 from the unlock store for the active tab; returns 0 with nothing selected
    /// or on the IAPPack and None tabs.
    /// </summary>
    public int GetStatOneLevel()
    {
        if (currentVisualData == null)
        {
            return 0;
        }
        else if (selectionType == SelectionType.Character)
        {
            return PlayerData.CharacterUnlocks.GetCurrentStatLevel(currentVisualData.identifier, 1);
        }
        else if (selectionType == SelectionType.Ride)
        {
            return PlayerData.RideUnlocks.GetCurrentStatLevel(currentVisualData.identifier, 1);
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as GetStatOneLevel for stat slot 2.
    /// </summary>
    public int GetStatTwoLevel()
    {
        if (currentVisualData == null)
        {
            return 0;
        }
        else if (selectionType == SelectionType.Character)
        {
            return PlayerData.CharacterUnlocks.GetCurrentStatLevel(currentVisualData.identifier, 2);
        }
        else if (selectionType == SelectionType.Ride)
        {
            return PlayerData.RideUnlocks.GetCurrentStatLevel(currentVisualData.identifier, 2);
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as GetStatOneLevel for stat slot 3.
    /// </summary>
    public int GetStatThreeLevel()
    {
        if (currentVisualData == null)
        {
            return 0;
        }
        else if (selectionType == SelectionType.Character)
        {
            return PlayerData.CharacterUnlocks.GetCurrentStatLevel(currentVisualData.identifier, 3);
        }
        else if (selectionType == SelectionType.Ride)
        {
            return PlayerData.RideUnlocks.GetCurrentStatLevel(currentVisualData.identifier, 3);
        }
        return 0;
    }

    /// <summary>
    /// Records the level type and tab; the caller then triggers SwitchSelectionView, directly or
    /// through OnEnable, to apply it.
    /// </summary>
    public void SetSelection(LevelSelectionType selectedLevelType, SelectionType type)
    {
        this.selectedLevelType = selectedLevelType;
        if (selectionType != type)
        {
            // Runs before selectionType changes so PreviewSkin still uses the old tab's asset
            // folder while it restores that tab's equipped skin; after the assignment the old
            // identifier would be looked up under the new tab's folder.
            PreviewSkin(GetMainSelectedSkinIdentifier());
            selectionType = type;
        }
        shouldShowPanelLeft = !(type == SelectionType.IAPPack);
    }

    public void SwitchSelectionView()
    {
        HidePackView(false);

        isTransitioningToOtherTab = false;

        // Maps the enum to a tab index: Character 1 becomes tab 0, Ride 2 becomes 1, IAPPack 3
        // becomes 2, matching the indexes handled in TabBarMenuHandler_onTabBarSelectionChanged.
        tabBarMenuHandler.Select((int)selectionType - 1);

        // On reaching the ride tab at tutorial state 8, shows the next tutorial step and locks
        // table scrolling; Back unlocks it again at STEP_13.
        if (selectionType == SelectionType.Ride && TutorialManager.TutorialState == 8)
        {
            Singleton<TutorialManager>.Instance.ShowStep("step_9", 9);
            tableView.SetScrolling(false);
        }

        // Stops a running animation first so two routines never toggle the same panels at once.
        if (playPanelsOutAndInRoutine != null)
        {
            StopCoroutine(playPanelsOutAndInRoutine);
        }
        playPanelsOutAndInRoutine = StartCoroutine(PlayPanelsOutAndIn());

        // Hides ad-dependent buttons until the asynchronous availability answer arrives in
        // RequestAvailableResponse.
        IsVideoAvailable = false;
        SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);

        tableView.ReloadTable();
    }

    /// <summary>
    /// Runs in phases: slide out panels that must hide, wait 0.5 s only if something slid out, wait
    /// a frame, rewind the In tweens of hidden panels, wait another frame, then slide in panels
    /// that should show. Example: from Character to IAPPack, only the left panel slides out, the
    /// routine waits, and the right panel's In effect is left alone because it is still shown.
    /// </summary>
    private IEnumerator PlayPanelsOutAndIn()
    {
        bool isTransitioningPanels = false;

        if (!shouldShowPanelLeft && isShowingPanelLeft)
        {
            for (int i = 0; i < panelLeftOutEffectGroups.Count; i++)
            {
                panelLeftOutEffectGroups[i].Play(true);
            }
            isShowingPanelLeft = false;
            isTransitioningPanels = true;
        }

        if (!ShouldShowPanelRight && isShowingPanelRight)
        {
            for (int i = 0; i < panelRightOutEffectGroups.Count; i++)
            {
                panelRightOutEffectGroups[i].Play(true);
            }
            isShowingPanelRight = false;
            isTransitioningPanels = true;
        }

        if (isTransitioningPanels)
        {
            // Real-time wait, so the delay does not depend on the game's time scale.
            yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);
        }

        yield return null;
        if (!isShowingPanelLeft)
        {
            for (int i = 0; i < panelLeftInEffectGroups.Count; i++)
            {
                panelLeftInEffectGroups[i].ResetTweensManual();
            }
        }
        if (!isShowingPanelRight)
        {
            for (int i = 0; i < panelRightInEffectGroups.Count; i++)
            {
                panelRightInEffectGroups[i].ResetTweensManual();
            }
        }
        yield return null;

        if (shouldShowPanelLeft && !isShowingPanelLeft)
        {
            for (int i = 0; i < panelLeftInEffectGroups.Count; i++)
            {
                panelLeftInEffectGroups[i].Play(true);
            }
            isShowingPanelLeft = true;
        }
        if (ShouldShowPanelRight && !isShowingPanelRight)
        {
            for (int i = 0; i < panelRightInEffectGroups.Count; i++)
            {
                panelRightInEffectGroups[i].Play(true);
            }
            isShowingPanelRight = true;
        }
    }

    /// <summary>
    /// Every subscription made here has a matching removal in OnDisable; CurrentBackAction is
    /// assigned before SwitchSelectionView so back presses route here during the first animation.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < controllerTableIcons.Count; i++)
        {
            controllerTableIcons[i].SetActive(false);
        }
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = OnExternalBackButtonClick;
        }

        tabBarMenuHandler.gameObject.SetActive(true);
        tabBarMenuHandler.onTabBarSelectionChanged += TabBarMenuHandler_onTabBarSelectionChanged;
        Parallax.active = true;

        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        Singleton<GameController>.Instance.onSkinShouldReload += OnSkinShouldReload;

        SwitchSelectionView();
    }

    /// <summary>
    /// Hides the tab bar unless a tab change is in progress, and clears the shared back action only
    /// if it still holds this screen's delegate so another view's handler is kept.
    /// </summary>
    void OnDisable()
    {
        if (!isTransitioningToOtherTab)
        {
            tabBarMenuHandler.gameObject.SetActive(false);
        }
        tabBarMenuHandler.onTabBarSelectionChanged -= TabBarMenuHandler_onTabBarSelectionChanged;

        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }
        Parallax.active = false;

        // The GameController singleton may already be gone during teardown, hence the null check
        // before unsubscribing.
        if (Singleton<GameController>.Instance != null)
        {
            Singleton<GameController>.Instance.onSkinShouldReload -= OnSkinShouldReload;
        }

        if (iapPackView != null)
        {
            iapPackView.DisableGameObject();
        }
        if (selectionBoostView != null)
        {
            selectionBoostView.DisableGameObject();
        }
        if (recommendedBoostView != null)
        {
            recommendedBoostView.DisableGameObject();
        }

        // Reloads the equipped skin so a previewed, unowned skin does not stay on the player model
        // after leaving.
        PreviewSkin(GetMainSelectedSkinIdentifier());
    }

    #endregion

    #region Methods - Public

    /// <summary>
    /// Returns null on the IAPPack and None tabs; PreviewSkin then loads nothing but records null
    /// as the viewed identifier.
    /// </summary>
    public string GetMainSelectedSkinIdentifier()
    {
        switch (selectionType)
        {
            case SelectionType.Character:
                return PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            case SelectionType.Ride:
                return PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        }
        return null;
    }

    /// <summary>
    /// Sheet lookup on the active tab's table; null on the IAPPack and None tabs.
    /// </summary>
    public DataSelectable GetDataSelectable(string identifier)
    {
        switch (selectionType)
        {
            case SelectionType.Character:
                return DataSheet.Characters.GetCharacterById(identifier);
            case SelectionType.Ride:
                return DataSheet.Rides.GetRideById(identifier);
        }
        return null;
    }

    /// <summary>
    /// Returns the player's unlock record, or null when the item is not owned or the tab is IAPPack
    /// or None.
    /// </summary>
    public PlayerSelectableUnlock GetUnlockSelectable(string identifier)
    {
        switch (selectionType)
        {
            case SelectionType.Character:
                return PlayerData.CharacterUnlocks.GetCharacterById(identifier);
            case SelectionType.Ride:
                return PlayerData.RideUnlocks.GetRideById(identifier);
        }
        return null;
    }

    #endregion

    #region Methods - private

    /// <summary>
    /// Re-selects the equipped skin in the table and reloads its preview. A null or empty
    /// identifier skips the table update but is still passed to PreviewSkin.
    /// </summary>
    private void OnSkinShouldReload()
    {
        string mainSelectedSkinIdentifier = GetMainSelectedSkinIdentifier();
        if (!string.IsNullOrEmpty(mainSelectedSkinIdentifier))
        {
            DataSelectable selectable = GetDataSelectable(mainSelectedSkinIdentifier);
            if (selectable != null)
            {
                tableView.OnCellClicked(selectable);
                tableView.UpdateSelectedIcon();
            }
        }
        PreviewSkin(mainSelectedSkinIdentifier);
    }

    /// <summary>
    /// Ignored while the screen is not in a navigation stack. Selecting the tab that is already
    /// active changes nothing and does not restart the panel animation.
    /// </summary>
    private void TabBarMenuHandler_onTabBarSelectionChanged(int index)
    {
        if (NavigationController == null)
        {
            return;
        }

        switch (index)
        {
            case 0:
                if (selectionType != SelectionType.Character)
                {
                    isTransitioningToOtherTab = true;
                    SetSelection(selectedLevelType, SelectionType.Character);
                }
                break;

            case 1:
                if (selectionType != SelectionType.Ride)
                {
                    isTransitioningToOtherTab = true;
                    SetSelection(selectedLevelType, SelectionType.Ride);
                }
                break;

            case 2:
                if (selectionType != SelectionType.IAPPack)
                {
                    isTransitioningToOtherTab = true;
                    SetSelection(selectedLevelType, SelectionType.IAPPack);
                }
                break;
        }

        if (isTransitioningToOtherTab)
        {
            SwitchSelectionView();
        }
    }

    /// <summary>
    /// Rebuilds both panels from currentVisualData. Owned or tried-out skins get the start view,
    /// and the right panel slides out if no level is chosen. Other skins get buy buttons. It
    /// returns early with no selection, on the None tab, or outside a navigation stack.
    /// </summary>
    private void UpdateUserValues(bool forced = false)
    {
        if (gameObject == null || selectionType == SelectionType.None)
        {
            return;
        }

        if (currentVisualData == null)
        {
            return;
        }

        if (NavigationController == null)
        {
            return;
        }

        SetSelectedName();
        UpdateStatsView();

        if (PlayerOwnsSelectable)
        {
            // Owned and no level selected: rewind the In tweens, then slide the right panel out.
            if (!ShouldShowPanelRight && isShowingPanelRight)
            {
                for (int i = 0; i < panelRightInEffectGroups.Count; i++)
                {
                    panelRightInEffectGroups[i].ResetTweensManual();
                }
                for (int i = 0; i < panelRightOutEffectGroups.Count; i++)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }
                isShowingPanelRight = false;
            }

            // Panel still visible, or about to be, so switch it to the start view and hide every
            // purchase control.
            if (ShouldShowPanelRight || isShowingPanelRight)
            {
                if (objectStartView != null)
                {
                    objectStartView.SetActive(true);
                }
                if (objectButtonsView != null)
                {
                    objectButtonsView.SetActive(false);
                }

                if (buttonContainerGoldDiamondBuySkin != null)
                {
                    buttonContainerGoldDiamondBuySkin.objectContainer.SetActive(false);
                }

                if (buttonContainerOnlyDiamondBuySkin != null)
                {
                    buttonContainerOnlyDiamondBuySkin.objectContainer.SetActive(false);
                }

                if (objectTryOutVideoSkin != null)
                {
                    objectTryOutVideoSkin.SetActive(false);
                }
                if (buttonContainerIAPBuySkin != null)
                {
                    buttonContainerIAPBuySkin.SetActive(false);
                }
                if (textIAPBuySkin != null)
                {
                    textIAPBuySkin.text = string.Empty;
                }
            }
        }
        else
        {
            // Unowned skins always need the buy controls, so the right panel is forced in.
            if (!isShowingPanelRight)
            {
                for (int i = 0; i < panelRightInEffectGroups.Count; i++)
                {
                    panelRightInEffectGroups[i].Play(true);
                }
                isShowingPanelRight = true;
            }
            if (isShowingPanelRight)
            {
                if (objectStartView != null)
                {
                    objectStartView.SetActive(false);
                }
                if (objectButtonsView != null)
                {
                    objectButtonsView.SetActive(true);
                }

                // Example: goldUnlockLevel 5 at player level 7 is valid, so the gold and diamond
                // container shows; at player level 3, or with -1, only the diamond container
                // shows. An IAP, an available video unlock or a sale hides both.
                bool validGoldUnlockLevel = currentVisualData.goldUnlockLevel <= PlayerData.Experience.PlayerLevel && currentVisualData.goldUnlockLevel != -1;
                bool hasIAP = (!string.IsNullOrEmpty(currentVisualData.iap));
                bool hasVideo = IsVideoAvailable && currentVisualData.unlockableByVideo;
                bool isDiscountSale = currentVisualData.isOnSale;

                if (buttonContainerGoldDiamondBuySkin != null)
                {
                    buttonContainerGoldDiamondBuySkin.objectContainer.SetActive(!hasIAP && !hasVideo && validGoldUnlockLevel && !isDiscountSale);
                }

                if (buttonContainerOnlyDiamondBuySkin != null)
                {
                    buttonContainerOnlyDiamondBuySkin.objectContainer.SetActive(!hasIAP && !hasVideo && !validGoldUnlockLevel && !isDiscountSale);
                }

                int diamondCost = currentVisualData.diamondCost;
                int goldCost = currentVisualData.goldCost;
                if (buttonContainerGoldDiamondBuySkin != null)
                {
                    buttonContainerGoldDiamondBuySkin.UpdateCosts(diamondCost, goldCost);
                }

                if (buttonContainerOnlyDiamondBuySkin != null)
                {
                    buttonContainerOnlyDiamondBuySkin.UpdateCosts(diamondCost, goldCost);
                }

                UpdateTryOutButton();

                if (hasIAP)
                {
                    if (buttonContainerIAPBuySkin != null)
                    {
                        buttonContainerIAPBuySkin.SetActive(true);
                    }
                    // Uses the store's localized price when the product is known, otherwise a
                    // translated generic buy label.
                    UnityEngine.Purchasing.Product product = UnityIAP.GetProductByIAPId(currentVisualData.iap);
                    if (textIAPBuySkin != null)
                    {
                        if (product != null)
                        {
                            textIAPBuySkin.text = product.metadata.localizedPriceString;
                        }
                        else
                        {
                            textIAPBuySkin.text = TSLocalization.Instance.GetTranslation("common_buy_btn");
                        }
                    }
                }
                else
                {
                    if (buttonContainerIAPBuySkin != null)
                    {
                        buttonContainerIAPBuySkin.SetActive(false);
                    }
                    if (textIAPBuySkin != null)
                    {
                        textIAPBuySkin.text = string.Empty;
                    }
                }

                if (diamondButtonUnlockText != null)
                {
                    string goldLevelFormat = TSLocalization.Instance.GetTranslation("menu_charselect_diamondbtn_description_txt");
                    // The translation is a format string whose first placeholder receives
                    // goldUnlockLevel.
                    diamondButtonUnlockText.text = string.Format(goldLevelFormat, currentVisualData.goldUnlockLevel.ToString());
                    diamondButtonUnlockText.gameObject.SetActive(currentVisualData.goldUnlockLevel != -1);
                    if (diamondButtonUnlockLevelText != null)
                    {
                        diamondButtonUnlockLevelText.text = currentVisualData.goldUnlockLevel.ToString();
                    }
                }
            }
        }

        // Header text for the chosen level type; user-created and level-editor types share one
        // label, and other types clear it.
        if (textSelectedLevelName != null)
        {
            switch (selectedLevelType)
            {
                case LevelSelectionType.Normal:
                    textSelectedLevelName.text = DataSheet.Levels.GetLevelName(PlayerData.selectedLevelIndex).ToUpper();
                    break;
                case LevelSelectionType.DailyChallenge:
                    textSelectedLevelName.text = TSLocalization.Instance.GetTranslation("daily_challenge_title");
                    break;
                case LevelSelectionType.Endless:
                    textSelectedLevelName.text = TSLocalization.Instance.GetTranslation("menu_multiplayermode_btn");
                    break;
                case LevelSelectionType.UserCreated:
                case LevelSelectionType.UserCreatedNoAd:
                    textSelectedLevelName.text = TSLocalization.Instance.GetTranslation("levelselect_levelcreator_btn");
                    break;
                case LevelSelectionType.LevelEditorCreate:
                case LevelSelectionType.LevelEditorEdit:
                    textSelectedLevelName.text = TSLocalization.Instance.GetTranslation("levelselect_levelcreator_btn");
                    break;
                default:
                    textSelectedLevelName.text = string.Empty;
                    break;
            }
        }

        // Only the character display receives onlyUseRideAsRecommendedStat; the ride display
        // always gets false.
        if (isShowingPanelRight)
        {
            if (selectionCharacterDisplay != null)
            {
                selectionCharacterDisplay.UpdateDisplay(SelectionType.Character, selectedLevelType, PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier, forced, onlyUseRideAsRecommendedStat);
            }
            if (selectionRideDisplay != null)
            {
                selectionRideDisplay.UpdateDisplay(SelectionType.Ride, selectedLevelType, PlayerData.RideSkinSelections.mainSelectedSkin.identifier, forced, false);
            }
            if (selectionStartController != null)
            {
                selectionStartController.UpdateDisplay(selectedLevelType, forced);
            }
        }

        // Runs last so a pending try-out offer can appear over the refreshed screen.
        CheckTryOutBuy();
    }

    /// <summary>
    /// Shows the video try-out button only for unowned skins without an IAP that were not tried
    /// before, while try-outs are available and a video is ready; owned skins have it hidden in
    /// UpdateUserValues.
    /// </summary>
    private void UpdateTryOutButton()
    {
        if (selectionType == SelectionType.None)
        {
            return;
        }

        if (currentVisualData == null)
        {
            return;
        }

        if (NavigationController == null)
        {
            return;
        }

        if (PlayerData == null)
        {
            return;
        }

        if (!PlayerOwnsSelectable)
        {
            bool hasIAP = (!string.IsNullOrEmpty(currentVisualData.iap));
            bool didTryOut = PlayerData.TryOuts.DidTryOutId(currentVisualData.identifier);
            bool isTryOutAble = PlayerData.TryOuts.IsTryOutAvailable();
            if (objectTryOutVideoSkin != null)
            {
                objectTryOutVideoSkin.SetActive(!didTryOut && isTryOutAble && IsVideoAvailable && !hasIAP);
            }
        }

    }

    /// <summary>
    /// Passes whether the level is Normal, the three stat levels, ownership and video availability,
    /// so the stat blocks can decide which upgrade options to offer.
    /// </summary>
    private void UpdateStatsView()
    {
        if (recommendedStatBlocksController != null)
        {
            recommendedStatBlocksController.UpdateValues(selectionType, selectedLevelType == LevelSelectionType.Normal, GetStatOneLevel(), GetStatTwoLevel(), GetStatThreeLevel(), currentPlayerSelectableUnlock != null, IsVideoAvailable);
        }
    }

    /// <summary>
    /// With no selection, a null translation key is passed on.
    /// </summary>
    private void SetSelectedName()
    {
        if (textSelectedName == null)
        {
            return;
        }

        string translationKey = null;
        if (currentVisualData != null)
        {
            translationKey = currentVisualData.GetTranslationKey();
        }
        textSelectedName.text = TSLocalization.Instance.GetTranslation(translationKey);
    }

    /// <summary>
    /// Any selectable that is neither character nor ride is treated as a pack cell and only opens
    /// the pack view. An item with a pack index that the player does not own also opens its pack
    /// instead of previewing.
    /// </summary>
    public void DidSelect(DataSelectable selectable)
    {
        if (selectable == null)
        {
            return;
        }

        bool shouldJustOpenPackView = !(selectable is DataCharacter || selectable is DataRide);

        bool isLockedByIAP = selectable.cellPackIndex != -1 && !shouldJustOpenPackView;
        PlayerSelectableUnlock unlockable = GetUnlockSelectable(selectable.identifier);

        // Logs a locked item once until a different locked item is chosen.
        if (unlockable == null && !shouldJustOpenPackView && lastSelectedLockedName != selectable.name)
        {
            FabricEvents.LogPlayerHasSelectedLockedCharacterOrRide(selectable.name);
            lastSelectedLockedName = selectable.name;
        }

        if (shouldJustOpenPackView || isLockedByIAP && unlockable == null)
        {
            ShowPackView(selectable.cellPackIndex);
            return;
        }

        // During tutorial state 9, picking this specific ride moves the tutorial on to its next
        // step.
        if (TutorialManager.TutorialState == 9 && selectable.identifier == "RI_SwimmingTube_Skin02")
        {
            Singleton<TutorialManager>.Instance.HideStep("step_9");
            Singleton<TutorialManager>.Instance.ShowStep("step_10", 10);
        }

        // Both fields must be set before PreviewSkin and Select, because Select reads
        // currentVisualData.group and the currentViewingSkinIdentifier that PreviewSkin has just
        // stored.
        currentVisualData = selectable;
        currentPlayerSelectableUnlock = unlockable;

        PreviewSkin(selectable.identifier);

        if (currentPlayerSelectableUnlock != null)
        {
            // Owned skins are equipped immediately on tap; unowned ones are only previewed.
            Select();
        }

        UpdateUserValues();

        HidePackView(true);
    }

    /// <summary>
    /// Saves and then selects the viewed skin within the selectable's group on the active tab's
    /// selection store, and writes player data. Callers must set currentVisualData and
    /// currentViewingSkinIdentifier first.
    /// </summary>
    private void Select(bool updateSelectedIcon = true)
    {
        switch (selectionType)
        {
            case SelectionType.Character:
                PlayerData.CharacterSkinSelections.SaveSkinSelection(currentVisualData.group, currentViewingSkinIdentifier);
                PlayerData.CharacterSkinSelections.SelectSkin(currentVisualData.group, currentViewingSkinIdentifier);
                break;

            case SelectionType.Ride:
                PlayerData.RideSkinSelections.SaveSkinSelection(currentVisualData.group, currentViewingSkinIdentifier);
                PlayerData.RideSkinSelections.SelectSkin(currentVisualData.group, currentViewingSkinIdentifier);
                break;
        }
        if (updateSelectedIcon)
        {
            tableView.UpdateSelectedIcon();
        }
        Singleton<GameController>.Instance.SavePlayerData();
    }

    /// <summary>
    /// Skips a reload of the asset already shown. Without a ResourceLoader it returns before
    /// recording the identifier, so a later call retries. Otherwise it unloads the previous path,
    /// loads the new one asynchronously, and applies the result through the load callbacks.
    /// </summary>
    private void PreviewSkin(string identifier)
    {
        if (currentViewingSkinIdentifier != null && currentViewingSkinIdentifier.Equals(identifier))
        {
            return;
        }

        if (Singleton<ResourceLoader>.Instance == null)
        {
            return;
        }

        switch (selectionType)
        {
            case SelectionType.Character:
                Singleton<ResourceLoader>.Instance.UnloadAndLoad("Player/Characters/" + currentViewingSkinIdentifier, "Player/Characters/" + identifier, OnCharacterLoaded);
                break;
            case SelectionType.Ride:
                Singleton<ResourceLoader>.Instance.UnloadAndLoad("Player/Rides/" + currentViewingSkinIdentifier, "Player/Rides/" + identifier, OnRideLoaded);
                break;
        }

        // Recorded even on tabs where nothing was loaded.
        currentViewingSkinIdentifier = identifier;
    }

    /// <summary>
    /// The as cast passes null to InitializeCharacter if the loaded asset is not a
    /// CharacterScriptable.
    /// </summary>
    private void OnCharacterLoaded(UnityEngine.Object charData)
    {
        Player player = Player.PlayerReference;
        if (player != null)
        {
            player.InitializeCharacter(charData as CharacterScriptable);
        }
    }

    /// <summary>
    /// Passes only the ride prefab; the first argument is null.
    /// </summary>
    private void OnRideLoaded(UnityEngine.Object ridePrefab)
    {
        Player player = Player.PlayerReference;
        if (player != null)
        {
            player.Init(null, ridePrefab as GameObject);
        }
    }

    /// <summary>
    /// Outside the tutorial, offers a try-out of the level's recommended ride. Accepting runs
    /// OnStartTryoutRecommendedRide; declining hides the popup and starts the level anyway. No
    /// recommendation means no popup.
    /// </summary>
    public void ShowTryOutRecommendedRide()
    {
        if (tryOutRecommandedRideOrCharacterPopup == null)
        {
            return;
        }
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        string ride = GameController.DataSheet.Levels.GetRecommendedRideById(PlayerData.selectedLevelIndex);
        if (!string.IsNullOrEmpty(ride))
        {
            tryOutRecommandedRideOrCharacterPopup.ShowRide(ride, OnStartTryoutRecommendedRide, () =>
            {
                tryOutRecommandedRideOrCharacterPopup.Hide();
                selectionStartController.OnStartLevelButtonClicked(false, true, true);
            });
        }
    }
    /// <summary>
    /// If the try-out is refused, the method returns before the level starts. Otherwise the
    /// recommended ride is equipped, saved, and the level starts.
    /// </summary>
    private void OnStartTryoutRecommendedRide()
    {
        string selectedRide = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        string recommendedRide = DataSheet.Levels.GetRecommendedRideById(PlayerData.selectedLevelIndex);

        bool isTryingOut = PlayerData.TryOuts.TryOutIdentifier(selectedRide, recommendedRide);
        if (!isTryingOut)
        {
            return;
        }

        DataRide data = DataSheet.Rides.GetRideById(recommendedRide);
        PlayerData.RideSkinSelections.SaveSkinSelection(data.group, data.identifier);
        PlayerData.RideSkinSelections.SelectSkin(data.group, data.identifier);
        Singleton<GameController>.Instance.SavePlayerData();

        selectionStartController.OnStartLevelButtonClicked(false, true, true);
    }

    public void ShowTryOutRecommendedCharacter()
    {
        if (tryOutRecommandedRideOrCharacterPopup == null)
        {
            return;
        }
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        // The general recommendation is replaced by the male or female variant whenever the
        // equipped character is found in the sheet.
        string characterIdentifier = GameController.DataSheet.Levels.GetRecommendedCharacterById(PlayerData.selectedLevelIndex);

        string selectedCharacterIdentifier = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        DataCharacter selectedChar = GameController.DataSheet.Characters.GetCharacterById(selectedCharacterIdentifier);

        if (selectedChar != null)
        {
            if (selectedChar.sex == DataCharacter.Sex.Male)
            {
                characterIdentifier = GameController.DataSheet.Levels.GetRecommendedMaleCharacterById(PlayerData.selectedLevelIndex);
            }
            else
            {
                characterIdentifier = GameController.DataSheet.Levels.GetRecommendedFemaleCharacterById(PlayerData.selectedLevelIndex);
            }
        }

        if (!string.IsNullOrEmpty(characterIdentifier))
        {
            // The lambda captures both identifiers at the moment the popup opens, so the try-out
            // swaps exactly those two.
            tryOutRecommandedRideOrCharacterPopup.ShowCharacter(characterIdentifier, () => { OnStartTryoutRecommendedCharacter(selectedCharacterIdentifier, characterIdentifier); }, () =>
            {
                tryOutRecommandedRideOrCharacterPopup.Hide();
                selectionStartController.OnStartLevelButtonClicked(false, true, true);
            });
        }
    }

    /// <summary>
    /// Mirrors OnStartTryoutRecommendedRide for characters.
    /// </summary>
    private void OnStartTryoutRecommendedCharacter(string selectedCharacterIdentifier, string recommendedCharacterIdentifier)
    {
        bool isTryingOut = PlayerData.TryOuts.TryOutIdentifier(selectedCharacterIdentifier, recommendedCharacterIdentifier);
        if (!isTryingOut)
        {
            return;
        }

        DataCharacter character = DataSheet.Characters.GetCharacterById(recommendedCharacterIdentifier);
        PlayerData.CharacterSkinSelections.SaveSkinSelection(character.group, character.identifier);
        PlayerData.CharacterSkinSelections.SelectSkin(character.group, character.identifier);
        Singleton<GameController>.Instance.SavePlayerData();

        selectionStartController.OnStartLevelButtonClicked(false, true, true);
    }

    /// <summary>
    /// Not shown during any tutorial state; callbacks handle a purchase, missing diamonds, and
    /// declining.
    /// </summary>
    public void ShowRecommendedBoostView()
    {
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        if (recommendedBoostView != null)
        {
            recommendedBoostView.Show(onlyUseRideAsRecommendedStat, OnHasBoughtRecommendedStats, OnShowBuyDiamondPopup, OnHasSelectedNoThanks);
        }
    }

    /// <summary>
    /// A purchase counts as declining with permission to start, so it shares the same exit path.
    /// </summary>
    private void OnHasBoughtRecommendedStats()
    {
        OnHasSelectedNoThanks(true);
    }

    /// <summary>
    /// Always closes the boost view. With onlyUseRideAsRecommendedStat false the level starts
    /// regardless; with it true, only when canStartGame is true.
    /// </summary>
    private void OnHasSelectedNoThanks(bool canStartGame)
    {
        HideRecommendedBoostView();
        if (!onlyUseRideAsRecommendedStat)
        {
            selectionStartController.OnStartLevelButtonClicked(false, true, true);
        }
        else if (canStartGame)
        {
            selectionStartController.OnStartLevelButtonClicked(false, true, true);
        }
    }

    /// <summary>
    /// Switches to full-screen pack preview. Pack highlights, tab bar, table, side panels, pack
    /// view and watch-video button are all hidden, preview mode loads the pack, and the preview
    /// view gets the pack's content counts plus purchase and close callbacks.
    /// </summary>
    private void OnClickedPackPreviewButton(DataIAPPack pack)
    {
        PackHighlightEffect.SetHighlightEffect(false);
        PreviewModeHandler.gameObject.SetActive(true);
        PreviewModeHandler.LoadPackData(pack);

        // True only for these three specific pack IAP identifiers; the flag is passed straight to
        // PreviewModeHandler.Show.
        bool doWorkaroundWithIAP01 = pack.iap == "com.uphillrush.alloutfits" || pack.iap == "com.uphillrush.alloutfitsvehiclespack" || pack.iap == "com.uphillrush.allvehiclepack";

        PreviewModeHandler.Show(doWorkaroundWithIAP01);
        tabBarMenuHandler.gameObject.SetActive(false);
        tableView.PlayOutEffect();

        if (packPreviewView)
        {
            packPreviewView.gameObject.SetActive(true);
            packPreviewView.Show(pack, PreviewModeHandler.GetNumberOfCharactersInPack(), PreviewModeHandler.GetNumberOfRidesInPack(), PreviewModeHandler.GetNumberOfDiamondsInPack(), OnIAPPackPurchased, HidePackPreview);
        }
        HidePackView(false);
        ResetLeftRightPanels(false);

        objectWatchVideoForReward.SetActive(false);
    }

    /// <summary>
    /// Undoes OnClickedPackPreviewButton. The panels return only if the preview was actually
    /// showing. Ad availability is queried again after a delay because the IsVideoAvailable setter
    /// keeps the watch-video button hidden while the preview is up.
    /// </summary>
    private void HidePackPreview()
    {
        if (packPreviewView.IsShowing)
        {
            ResetLeftRightPanels(true);
        }

        tableView.PlayShowEffect();
        tabBarMenuHandler.gameObject.SetActive(true);
        PackHighlightEffect.SetHighlightEffect(true);
        packPreviewView.Hide();
        PreviewModeHandler.Hide();
        StartCoroutine(ReFocusAdAvailable());
    }

    /// <summary>
    /// Ignored in tutorial states 11 and 12. The side panels slide out only when the pack view
    /// opens fresh, not when it switches from one pack to another.
    /// </summary>
    public void ShowPackView(int cellPackIndex)
    {
        if (TutorialManager.TutorialState == 12 ||
            TutorialManager.TutorialState == 11)
        {
            return;
        }
        if (!iapPackView.IsShowing)
        {
            if (isShowingPanelLeft)
            {
                for (int i = 0; i < panelLeftOutEffectGroups.Count; i++)
                {
                    panelLeftOutEffectGroups[i].ResetTweensManual();
                }
                for (int i = 0; i < panelLeftOutEffectGroups.Count; i++)
                {
                    panelLeftOutEffectGroups[i].Play(true);
                }
                isShowingPanelLeft = false;
            }
            if (isShowingPanelRight)
            {
                for (int i = 0; i < panelRightOutEffectGroups.Count; i++)
                {
                    panelRightOutEffectGroups[i].ResetTweensManual();
                }
                for (int i = 0; i < panelRightOutEffectGroups.Count; i++)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }
                isShowingPanelRight = false;
            }
        }

        PackHighlightEffect.SetHighlightEffect(false);
        iapPackView.ShowPreviewButton(cellPackIndex, OnClickedPackPreviewButton, OnPackViewCloseRequest);
    }

    private void OnPackViewCloseRequest()
    {
        HidePackView(true);
    }

    /// <summary>
    /// panelsIn chooses whether the side panels slide back in; they are touched only if the pack
    /// view was open.
    /// </summary>
    public void HidePackView(bool panelsIn)
    {
        if (iapPackView.IsShowing)
        {
            ResetLeftRightPanels(panelsIn);
        }

        PackHighlightEffect.SetHighlightEffect(true);
        iapPackView.Hide();
    }

    /// <summary>
    /// Always rewinds the In tweens first. With showPanels true it slides in the panels the current
    /// tab allows; otherwise it plays the Out effects for panels currently shown. Example: on the
    /// IAPPack tab with showPanels true, only the right panel can return.
    /// </summary>
    private void ResetLeftRightPanels(bool showPanels)
    {
        for (int i = 0; i < panelLeftInEffectGroups.Count; i++)
        {
            panelLeftInEffectGroups[i].ResetTweensManual();
        }

        for (int i = 0; i < panelRightInEffectGroups.Count; i++)
        {
            panelRightInEffectGroups[i].ResetTweensManual();
        }

        if (showPanels)
        {
            if (shouldShowPanelLeft)
            {
                for (int i = 0; i < panelLeftInEffectGroups.Count; i++)
                {
                    panelLeftInEffectGroups[i].Play(true);
                }
                isShowingPanelLeft = true;
            }
            if (ShouldShowPanelRight)
            {
                for (int i = 0; i < panelRightInEffectGroups.Count; i++)
                {
                    panelRightInEffectGroups[i].Play(true);
                }
                isShowingPanelRight = true;
            }
        }
        else
        {
            if (isShowingPanelLeft)
            {
                for (int i = 0; i < panelLeftOutEffectGroups.Count; i++)
                {
                    panelLeftOutEffectGroups[i].ResetTweensManual();
                }
                for (int i = 0; i < panelLeftOutEffectGroups.Count; i++)
                {
                    panelLeftOutEffectGroups[i].Play(true);
                }
                isShowingPanelLeft = false;
            }
            if (isShowingPanelRight)
            {
                for (int i = 0; i < panelRightOutEffectGroups.Count; i++)
                {
                    panelRightOutEffectGroups[i].ResetTweensManual();
                }
                for (int i = 0; i < panelRightOutEffectGroups.Count; i++)
                {
                    panelRightOutEffectGroups[i].Play(true);
                }
                isShowingPanelRight = false;
            }
        }
    }

    /// <summary>
    /// Opens the boost view in ad mode for one stat of the current selection. In tutorial state 11
    /// it also advances the tutorial to state 12.
    /// </summary>
    public void PurchaseStatWithAd(int statNumber)
    {
        if (TutorialManager.TutorialState == 11)
        {
            Singleton<TutorialManager>.Instance.HideStep("step_11");
            TutorialManager.TutorialState = 12;
        }

        PackHighlightEffect.SetHighlightEffect(false);
        // Each subscription here is removed in HideBoostView.
        selectionBoostView.OnBoostViewCloseRequest += OnBoostViewCloseRequest;
        selectionBoostView.ShowAdAndUpgradeStat(currentVisualData, currentPlayerSelectableUnlock, statNumber, OnStatUpgradedWithVideo);
    }

    /// <summary>
    /// Same as PurchaseStatWithAd, but opens the normal boost view with the current video
    /// availability and a gold top-up callback.
    /// </summary>
    public void ShowBoostView(int statNumber)
    {
        if (TutorialManager.TutorialState == 11)
        {
            Singleton<TutorialManager>.Instance.HideStep("step_11");
            TutorialManager.TutorialState = 12;
        }

        PackHighlightEffect.SetHighlightEffect(false);
        selectionBoostView.OnBoostViewCloseRequest += OnBoostViewCloseRequest;
        selectionBoostView.Show(currentVisualData, currentPlayerSelectableUnlock, statNumber, IsVideoAvailable, OnStatUpgraded, OnShowBuyGoldPopup);
    }

    /// <summary>
    /// The watched video is used up, so availability drops to false until a new query answers, and
    /// the panels refresh with forced set to true.
    /// </summary>
    private void OnStatUpgradedWithVideo()
    {
        IsVideoAvailable = false;
        SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
        UpdateUserValues(true);
    }

    private void OnStatUpgraded()
    {
        UpdateUserValues(true);
    }

    private void OnBoostViewCloseRequest()
    {
        HideBoostView();
    }

    /// <summary>
    /// Restores pack highlights and unsubscribes the close handler; when the tutorial is in state
    /// 12, the next step appears.
    /// </summary>
    public void HideBoostView()
    {
        PackHighlightEffect.SetHighlightEffect(true);
        selectionBoostView.Hide();
        selectionBoostView.OnBoostViewCloseRequest -= OnBoostViewCloseRequest;
        if (TutorialManager.TutorialState == 12)
        {
            Singleton<TutorialManager>.Instance.ShowStep("step_13", 13);
        }
    }

    public void HideRecommendedBoostView()
    {
        PackHighlightEffect.SetHighlightEffect(true);
        if (recommendedBoostView != null)
        {
            recommendedBoostView.Hide();
        }
    }

    private void CheckStatUpgradeAchievement()
    {
        int totalLevel = GetStatOneLevel() + GetStatTwoLevel() + GetStatThreeLevel();
        if (totalLevel == (3 * MaximumUpgradeLevel))
        {
            if (selectionType == SelectionType.Ride)
            {
                AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_PimpedMyRide, 100);
            }
            if (selectionType == SelectionType.Character)
            {
                AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_BetterThanEver, 100);
            }
        }
    }

    /// <summary>
    /// Ignored outside a navigation stack or mid-transition; opens the store preset to its third
    /// section.
    /// </summary>
    public void OnGoToStoreTickets()
    {
        if (NavigationController == null || NavigationController.IsInTransition || storeViewController == null)
        {
            return;
        }

        ignoreButtonsTryOut = false;
        storeViewController.SetAutoNavigateTo(2);
        NavigationController.PushViewController(storeViewController, true);
    }

    private void OnGoToStoreGold()
    {
        if (NavigationController == null || NavigationController.IsInTransition || storeViewController == null)
        {
            return;
        }
        ignoreButtonsTryOut = false;
        storeViewController.SetAutoNavigateTo(1);
        NavigationController.PushViewController(storeViewController, true);
    }

    /// <summary>
    /// Falls back to the diamond popup when gold must be bought with diamonds.
    /// </summary>
    private void OnShowBuyGoldPopup(int goldItemCost)
    {
        instantBuyCurrencyPopupView.Show(goldItemCost, true, OnShowBuyDiamondPopup);
    }

    /// <summary>
    /// Shows the limited diamond offer when its view exists, the cost is at most 1850, and the
    /// offer's cooldown is active; otherwise the instant-buy popup. Example: 1200 with cooldown
    /// active shows the offer, 2000 shows instant buy.
    /// </summary>
    private void OnShowBuyDiamondPopup(int diamondItemCost)
    {
        string storeDataKey = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");

        bool hasDiamondLimitedOfferBox = storeIAPPopupView != null
                                         && diamondItemCost <= 1850
                                         && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds");

        if (hasDiamondLimitedOfferBox)
        {
            storeIAPPopupView.ShowPurchaseButton(storeDataKey, true, null);
        }
        else
        {
            instantBuyCurrencyPopupView.Show(diamondItemCost, false, null);
        }
    }

    private void OnGoToStoreDiamonds()
    {
        if (NavigationController == null || NavigationController.IsInTransition || storeViewController == null)
        {
            return;
        }
        ignoreButtonsTryOut = false;
        storeViewController.SetAutoNavigateTo(0);
        NavigationController.PushViewController(storeViewController, true);
    }

    /// <summary>
    /// The reward's source label follows the active tab, with a pack label for anything else.
    /// Either way a new availability query is made and the screen refreshes.
    /// </summary>
    private void OnWatchedVideoAd(bool success)
    {
        if (success)
        {
            bool didPlayerMakeCorrectSuccessCall = true;
            if (didPlayerMakeCorrectSuccessCall)
            {
                if (selectionType == SelectionType.Character)
                {
                    SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Video, "Character Selection", "ad_watchToEarn_Selection");
                }
                else if (selectionType == SelectionType.Ride)
                {
                    SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Video, "Ride Selection", "ad_watchToEarn_Selection");
                }
                else
                {
                    SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Video, "Pack Selection", "ad_watchToEarn_Selection");
                }

                SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
            }
            else
            {
                Debug.LogWarning("Player watched ad, but the time indicates that player shouldn't have been able to watch the ad. NOT awarding...");
            }
        }
        else
        {
            SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
        }
        IsVideoAvailable = false;
        UpdateUserValues();
    }

    /// <summary>
    /// UnityIAP.IsPurchasing is a global lock, so a second tap is ignored while a purchase is in
    /// progress. A null IAP id re-initializes the store and shows a no-internet popup.
    /// </summary>
    public void OnIAPPurchaseButtonClick()
    {
        if (UnityIAP.IsPurchasing)
        {
            Debug.LogError("Already purchasing!");
            return;
        }

        if (currentVisualData.iap == null)
        {
            Singleton<UnityIAP>.Instance.ReInitialize();
            PopupUtil.Show("error_nointernet", true);
            return;
        }

        UnityIAP.IsPurchasing = true;
        // Captured so the callback grants the item that was selected when the purchase started,
        // even if the selection changes before the store answers.
        string currentId = currentVisualData.identifier;
        if (UnityIAP.CanMakePayments)
        {
            objectPurchasingOverlay.SetActive(true);
            UnityIAP.Purchase(currentVisualData.iap, (string msg) => { OnIAPPurchaseCallback(msg, currentId); });
        }
        else
        {
            // Without payment support the callback runs at once with a failure reason string,
            // which does not parse as an integer and so reaches the error popup.
            OnIAPPurchaseCallback(UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable.ToString(), currentId);
        }
    }

    /// <summary>
    /// A message that parses as an integer is treated as success; the identifier is granted through
    /// RewardManager as otherPrizes, then reloaded, equipped and shown.
    /// </summary>
    private void OnIAPPurchaseCallback(string msg, string identifier)
    {
        objectPurchasingOverlay.SetActive(false);
        UnityIAP.IsPurchasing = false;

        int prize = 0;

        if (int.TryParse(msg, out prize))
        {
            DataReward data = new DataReward
            {
                otherPrizes = identifier
            };
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, data, "Ride Selection");
            currentVisualData = GetDataSelectable(identifier);
            // Set directly rather than through PreviewSkin, so no asset reload happens here;
            // Select then equips this identifier.
            currentViewingSkinIdentifier = currentVisualData.identifier;
            currentPlayerSelectableUnlock = GetUnlockSelectable(currentVisualData.identifier);
            Select();
            UpdateUserValues();
        }
        else
        {
            Debug.LogError("OnPurchaseCallback: " + msg);
            UnityIAP.ShowErrorPopupForMessage(msg);
        }
    }

    /// <summary>
    /// Closes every overlay and reloads the table so newly owned items appear unlocked.
    /// </summary>
    private void OnIAPPackPurchased()
    {
        HidePackView(true);
        HidePackPreview();
        HideBoostView();
        tableView.ReloadTable();
    }

    /// <summary>
    /// Every assignment pushes the new value to the try-out button, stat blocks, watch-video
    /// button, boost view and start button, so callers only need to set it.
    /// </summary>
    public bool IsVideoAvailable
    {
        get { return isVideoAvailable; }
        set
        {
            isVideoAvailable = value;
            UpdateTryOutButton();
            if (recommendedStatBlocksController != null)
            {
                recommendedStatBlocksController.UpdateAdAvailability(GetStatOneLevel(), GetStatTwoLevel(), GetStatThreeLevel(), currentPlayerSelectableUnlock != null, IsVideoAvailable);
            }
            if (objectWatchVideoForReward != null)
            {
                // The watch-video button requires an available video, no open pack preview, and
                // the settings flag; the label shows the diamond reward from general data.
                bool shouldBeActive = (isVideoAvailable && !packPreviewView.IsShowing && DataSheet.Settings.GetBool("show_watch_ad_for_free_diamonds_button_mainmenu_and_shop"));
                if (objectWatchVideoForReward.activeSelf != shouldBeActive)
                {
                    objectWatchVideoForReward.SetActive(shouldBeActive);
                }
                if (textWatchVideoForReward != null)
                {
                    if (objectWatchVideoForReward.activeSelf)
                    {
                        DataGeneral generalData = DataSheet.General.GetById("advertisement_watchvideo_selection");
                        if (generalData != null)
                        {
                            textWatchVideoForReward.text = generalData.rewardData.diamondAmount.ToString();
                        }
                    }
                }
            }
            if (selectionBoostView != null)
            {
                selectionBoostView.UpdateAdAvailable(IsVideoAvailable);
            }
            if (selectionStartController != null)
            {
                selectionStartController.UpdateStartButton(IsVideoAvailable);
            }
        }
    }

    /// <summary>
    /// On regaining focus, availability is re-queried after a delay, but not while a pack view or
    /// preview is open.
    /// </summary>
    void OnApplicationFocus(bool isFocused)
    {
        if (packPreviewView.IsShowing || iapPackView.IsShowing)
        {
            return;
        }
        if (isFocused)
        {
            StartCoroutine(ReFocusAdAvailable());
        }
    }

    /// <summary>
    /// The open-views check repeats after the delay because a pack view may have opened meanwhile.
    /// </summary>
    private IEnumerator ReFocusAdAvailable()
    {
        yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);
        if (packPreviewView.IsShowing || iapPackView.IsShowing)
        {
            yield break;
        }
        SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
    }

    /// <summary>
    /// Callback for every availability query in this class; routing it through the property
    /// refreshes all dependent views.
    /// </summary>
    void RequestAvailableResponse(bool available)
    {
        IsVideoAvailable = available;
    }

    /// <summary>
    /// Only when this screen is on top of the navigation stack and a try-out is pending does it
    /// show the offer popup; returns whether the popup was shown.
    /// </summary>
    private bool CheckTryOutBuy()
    {
        if (this.NavigationController == null||NavigationController.TopViewController != this)
        {
            return false;
        }
        string tryOutSkinIdentifier = PlayerData.TryOuts.LatestTryingOutIdentifier;
        if (!string.IsNullOrEmpty(tryOutSkinIdentifier) && tryOutOfferPopup != null)
        {
            tryOutOfferPopup.Show(OnTryoutPurchaseSuccess, OnShowBuyDiamondPopup);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps ignoreButtonsTryOut in step with the offer popup, one frame behind any change.
    /// </summary>
    void Update()
    {
        if (ignoreButtonsTryOut && !tryOutOfferPopup.IsShowing)
        {
            ignoreButtonsTryOut = false;
        }
        if (!ignoreButtonsTryOut && tryOutOfferPopup.IsShowing)
        {
            ignoreButtonsTryOut = true;
        }
    }

    /// <summary>
    /// Re-clicks the equipped ride in the table so it refreshes after the offer purchase.
    /// </summary>
    private void OnTryoutPurchaseSuccess()
    {
        DataRide data = DataSheet.Rides.GetRideById(PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
        tableView.UpdateSelectedIcon();
        tableView.OnCellClicked(data);
    }

    /// <summary>
    /// Back presses are ignored while an IAP purchase is in progress.
    /// </summary>
    private void OnExternalBackButtonClick()
    {
        if (UnityIAP.IsPurchasing)
        {
            return;
        }
        Back();
    }

    /// <summary>
    /// Blocked during purchases and during any tutorial state except 13. Each press closes only the
    /// topmost open overlay, checked in this order. Only when none is open, and the try-out flag is
    /// clear, does it leave the screen.
    /// </summary>
    public override void Back()
    {
        if (UnityIAP.IsPurchasing)
        {
            return;
        }

        if (TutorialManager.TutorialState != TutorialState.NONE && TutorialManager.TutorialState != 13)
        {
            return;
        }

        if (tryOutRecommandedRideOrCharacterPopup != null && tryOutRecommandedRideOrCharacterPopup.IsShowing)
        {
            tryOutRecommandedRideOrCharacterPopup.Hide();
        }
        else if (packPreviewView.IsShowing)
        {
            HidePackPreview();
        }
        else if (iapPackView.IsShowing)
        {
            HidePackView(true);
        }
        else if (instantBuyCurrencyPopupView.IsShowing)
        {
            instantBuyCurrencyPopupView.Hide();
        }
        else if (selectionBoostView.IsShowing)
        {
            HideBoostView();
        }
        else if (recommendedBoostView != null && recommendedBoostView.IsShowing)
        {
            HideRecommendedBoostView();
        }
        else if (tryOutOfferPopup.IsShowing)
        {
            tryOutOfferPopup.Hide();
            ignoreButtonsTryOut = false;
        }
        else if (ignoreButtonsTryOut)
        {
            return;
        }
        else
        {
            if (NavigationController == null || NavigationController.IsInTransition)
            {
                return;
            }
            // Re-enables the table scrolling locked at the ride tutorial step before leaving.
            if (TutorialManager.TutorialState == TutorialState.STEP_13)
            {
                tableView.SetScrolling(true);
            }
            Singleton<TutorialManager>.Instance.HideStep("step_13");
            base.Back();
        }
    }

    /// <summary>
    /// Shows a rewarded video whose result goes to OnWatchedVideoAd.
    /// </summary>
    public void OnWatchVideoForRewardButtonClick()
    {
        if (!isVideoAvailable)
        {
            return;
        }

        FabricEvents.LogShowVideoAdEvent("Diamonds Button ( Selection Screen )");
        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnWatchedVideoAd);
    }

    /// <summary>
    /// Handles the buyMethod values video, gold, diamonds and videowatched. Video shows an ad and,
    /// on success, calls back in with videowatched. Gold and diamonds first check the balance and
    /// open a top-up popup if it is short.
    /// </summary>
    public void OnPurchaseSkinButtonClick(string buyMethod)
    {
        if (buyMethod == "video")
        {
            if (IsVideoAvailable)
            {
                if (selectionType == SelectionType.Character)
                {
                    FabricEvents.LogShowVideoAdEvent("Character Selection");
                }
                else if (selectionType == SelectionType.Ride)
                {
                    FabricEvents.LogShowVideoAdEvent("Ride Selection");
                }

                SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (bool ok2) =>
                {
                    if (ok2)
                    {
                        OnPurchaseSkinButtonClick("videowatched");
                    }
                });
            }
            return;
        }

        bool hasGoldCost = buyMethod == "gold";
        if (hasGoldCost)
        {
            if (!PlayerData.Currencies.HasEnoughGoldForValue(currentVisualData.goldCost))
            {
                OnShowBuyGoldPopup(currentVisualData.goldCost);
                return;
            }
        }
        else if (buyMethod == "diamonds")
        {
            if (!PlayerData.Currencies.HasEnoughDiamondsForValue(currentVisualData.diamondCost))
            {
                OnShowBuyDiamondPopup(currentVisualData.diamondCost);
                return;
            }
        }

        bool hasEnough = false;

        // A watched video unlocks for free; the wallet event queue is sent on success and reset on
        // failure.
        if (buyMethod == "videowatched")
        {
            if (selectionType == SelectionType.Character)
            {
                hasEnough = PlayerData.CharacterUnlocks.UnlockCharacter(currentViewingSkinIdentifier, currentVisualData.group, SpilWalletUtil.Reason_ItemBought, "Character Selection");

            }
            else if (selectionType == SelectionType.Ride)
            {
                hasEnough = PlayerData.RideUnlocks.UnlockRide(currentViewingSkinIdentifier, currentVisualData.group, SpilWalletUtil.Reason_ItemBought, "Ride Selection");
            }
            if (hasEnough)
            {
                SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_ItemBought);
            }
            else
            {
                SpilWalletUtil.ResetWalletQueue(SpilWalletUtil.Reason_ItemBought);
            }
        }
        else
        {
            // hasGoldCost picks which currency the purchase charges.
            if (selectionType == SelectionType.Character)
            {
                hasEnough = PlayerData.CharacterUnlocks.PurchaseCharacter(currentViewingSkinIdentifier, hasGoldCost, SpilWalletUtil.Reason_ItemBought, "Character Selection");
            }
            else if (selectionType == SelectionType.Ride)
            {
                hasEnough = PlayerData.RideUnlocks.PurchaseRide(currentViewingSkinIdentifier, hasGoldCost, SpilWalletUtil.Reason_ItemBought, "Ride Selection");
            }
        }

        // A failed unlock or purchase stops here, before the achievement, equip and refresh steps.
        if (!hasEnough)
        {
            return;
        }

        if (selectionType == SelectionType.Character)
        {
            AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_BFF, 100);
        }
        if (selectionType == SelectionType.Ride)
        {
            AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_FirstRide, 100);
        }

        Select();
        // Reloads data so currentPlayerSelectableUnlock becomes non-null and UpdateUserValues
        // switches to the owned layout.
        currentVisualData = GetDataSelectable(currentViewingSkinIdentifier);
        currentPlayerSelectableUnlock = GetUnlockSelectable(currentVisualData.identifier);
        UpdateUserValues();

        Singleton<GameController>.Instance.SavePlayerData();
    }

    /// <summary>
    /// Equips the viewed skin, then refreshes and saves.
    /// </summary>
    public void OnSelectSkinButtonClick()
    {
        Select();
        UpdateUserValues();
        Singleton<GameController>.Instance.SavePlayerData();
    }

    public void OnCharacterSelectionButtonClick()
    {
    }

    /// <summary>
    /// Each identifier can be tried only once. Without a watched video it shows an ad and calls
    /// back in with true on success. On failure it marks video unavailable, refreshes and
    /// re-queries.
    /// </summary>
    public void OnTryOutButtonClick(bool didWatchVideo = false)
    {
        if (PlayerData.TryOuts.DidTryOutId(currentViewingSkinIdentifier))
        {
            return;
        }

        if (!didWatchVideo)
        {
            if (IsVideoAvailable)
            {
                FabricEvents.LogShowVideoAdEvent("Try-out Button ( Selection Screen )");
                SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (bool succes) =>
                {
                    if (succes)
                    {
                        OnTryOutButtonClick(true);
                    }
                    else
                    {
                        IsVideoAvailable = false;
                        UpdateUserValues();
                        SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
                    }
                });
            }
            return;
        }

        string tryOutSkinIdentifier = null;
        if (selectionType == SelectionType.Character)
        {
            tryOutSkinIdentifier = (string)PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        }
        else if (selectionType == SelectionType.Ride)
        {
            tryOutSkinIdentifier = (string)PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        }

        // Swaps the equipped skin for the viewed one as a try-out; a refusal leaves everything
        // unchanged.
        bool isTryingOut = PlayerData.TryOuts.TryOutIdentifier(tryOutSkinIdentifier, currentViewingSkinIdentifier);
        if (!isTryingOut)
        {
            return;
        }

        Select();
        currentVisualData = GetDataSelectable(currentViewingSkinIdentifier);
        currentPlayerSelectableUnlock = GetUnlockSelectable(currentVisualData.identifier);
        UpdateUserValues();

        Singleton<GameController>.Instance.SavePlayerData();

        // With no level chosen, picks the last unlocked level, at least 1, and its world. Example:
        // a result of 0 becomes level 1.
        if (PlayerData.selectedLevelIndex == 0)
        {
            int newSelectedLevel = PlayerData.LevelScores.GetLastUnlockedLevelBasedOnPlayerLevelAndScores();
            if (newSelectedLevel < 1)
            {
                newSelectedLevel = 1;
            }
            PlayerData.selectedLevelIndex = newSelectedLevel;
            PlayerData.selectedWorldIndex = DataSheet.Levels.GetWorldIndexForLevelIndex(PlayerData.selectedLevelIndex);
        }

        string name = "UNKOWN";
        if (selectionType == SelectionType.Character)
        {
            DataCharacter data = DataSheet.Characters.GetCharacterById(currentViewingSkinIdentifier);
            if (data != null)
            {
                name = data.name;
            }
            FabricEvents.LogTryoutCharacter(currentViewingSkinIdentifier, name);
        }
        else if (selectionType == SelectionType.Ride)
        {
            DataRide data = DataSheet.Rides.GetRideById(currentViewingSkinIdentifier);
            if (data != null)
            {
                name = data.name;
            }
            FabricEvents.LogTryoutRide(currentViewingSkinIdentifier, name);
        }

        // A successful try-out starts the level straight away.
        selectionStartController.OnStartLevelButtonClicked(false, true, true);
    }

    #endregion

    #region Nested

    /// <summary>
    /// Serializable so the inspector fills it; UpdateCosts writes both price labels, skipping any
    /// that are unassigned.
    /// </summary>
    [System.Serializable]
    private class ButtonContainer
    {
        public GameObject objectContainer;
        public Text textButtonDiamonds;
        public Text textButtonGold;

        public void UpdateCosts(int diamondCost, int goldCost)
        {
            if (textButtonDiamonds != null)
            {
                textButtonDiamonds.text = diamondCost.ToString();
            }
            if (textButtonGold != null)
            {
                textButtonGold.text = goldCost.ToString();
            }
        }
    }

    /// <summary>
    /// Values are ordered so that subtracting 1 gives the tab bar index; None means no tab has been
    /// chosen.
    /// </summary>
    public enum SelectionType
    {
        None = 0,
        Character,
        Ride,
        IAPPack
    }
    #endregion
}

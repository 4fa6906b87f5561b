/*
 * Runs a store screen that lists in-app purchase packs, opens a detail view for the chosen pack
 * and buys it. On appearing it shows and subscribes to the tab bar, selects tab 2 and installs its
 * own handler as the shared back action in PlayerStatsViewController. On disappearing it undoes
 * both. Picking a pack stores it in currentViewingPack and shows the detail view, swapping
 * panel-in and panel-out effects. A purchase is guarded by UnityIAP.IsPurchasing and shows an
 * overlay until its callback, which grants the pack reward and reloads the table when the message
 * parses as an integer.
 */
using UnityEngine;
using System.Collections.Generic;
using FENRIREX;

public sealed class IAPPackSelectionViewController : TSViewController
{
    [Header("External elements")]
    [SerializeField]
    private IAPPackViewHandler iapPackTableView;
    [SerializeField]
    private SelectionViewController characterSelectionViewController;
    [SerializeField]
    private SelectionViewController rideSelectionViewController;
    [SerializeField]
    private StoreViewController storeViewController;
    [SerializeField]
    private TabBarMenuHandler tabBarMenuHandler;
    /// <summary>
    /// Set when a tab switch replaces this screen with a selection screen, so ViewWillDisappear
    /// leaves the tab bar active; cleared on every appearance.
    /// </summary>
    private bool isTransitioningToOtherTab = false;

    //VIEWS
    [Header("Child elements")]
    [SerializeField]
    private IAPPackView iapPackView;
    /// <summary>
    /// The pack last passed to DidSelectIAPPack; ShowPackView and the purchase button read it.
    /// </summary>
    private DataIAPPack currentViewingPack;

    // References
    System.Action externalBackButtonAction = null;

    [SerializeField] GameObject objectPurchasingOverlay;

    [SerializeField]
    private List<TSEffectsGroup> panelInEffectGroups = new List<TSEffectsGroup>();
    [SerializeField]
    private List<TSEffectsGroup> panelOutEffectGroups = new List<TSEffectsGroup>();
    [SerializeField]
    private List<GameObject> controllerTableIcons = new List<GameObject>();

    //ACCESSORS
    private PlayerData PlayerData {
        get {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet {
        get {
            return GameController.DataSheet;
        }
    }

    #region ViewController

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        Parallax.active = true;

        for (int i = 0; i < controllerTableIcons.Count; i++)
        {
            controllerTableIcons[i].SetActive(false);
        }

        isTransitioningToOtherTab = false;
        tabBarMenuHandler.gameObject.SetActive(true);
        // Subscribed on every appearance and removed in ViewWillDisappear, so the handler is
        // attached only while the screen is shown.
        tabBarMenuHandler.onTabBarSelectionChanged += TabBarMenuHandler_onTabBarSelectionChanged;

        tabBarMenuHandler.Select(2);

        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = new System.Action(OnExternalBackButtonClick);
        }

        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;
    }

    void OnEnable()
    {
        // Restarts the panel-in tweens from the beginning whenever the object is enabled.
        for (int i = 0; i < panelInEffectGroups.Count; i++)
        {
            panelInEffectGroups[i].ResetTweensManual();
            panelInEffectGroups[i].Play();
        }
    }

    public override void ViewWillDisappear(bool animated)
    {
        if (!isTransitioningToOtherTab)
        {
            tabBarMenuHandler.gameObject.SetActive(false);
        }
        tabBarMenuHandler.onTabBarSelectionChanged -= TabBarMenuHandler_onTabBarSelectionChanged;

        // Leaves the shared back action alone if another screen has already replaced it.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        Parallax.active = false;

        // If the pack view is open, panel-out effects already played in ShowPackView, so they are
        // not replayed here.
        if (!iapPackView.IsShowing)
        {
            for (int i = 0; i < panelOutEffectGroups.Count; i++)
            {
                panelOutEffectGroups[i].Play();
            }
        }

        // Passes false so panels are not animated back in while the screen is leaving.
        HidePackView(false);
        
        base.ViewWillDisappear(animated);
    }

    public override void ViewDidDisappear(bool animated)
    {
        iapPackView.DisableGameObject();
        base.ViewDidDisappear(animated);
    }

    void TabBarMenuHandler_onTabBarSelectionChanged(int index)
    {
        // Does nothing when this controller is not inside a navigation stack.
        if (NavigationController == null)
        {
            return;
        }

        switch (index)
        {
            case 0:
                // Flag set before the pop so the disappearance keeps the tab bar on for the next
                // selection screen.
                isTransitioningToOtherTab = true;
                characterSelectionViewController.SetSelection(LevelSelectionType.None, SelectionViewController.SelectionType.Character);
                NavigationController.PopAndPushViewController(characterSelectionViewController);
                break;

            case 1:
                isTransitioningToOtherTab = true;
                rideSelectionViewController.SetSelection(LevelSelectionType.None, SelectionViewController.SelectionType.Ride);
                NavigationController.PopAndPushViewController(rideSelectionViewController);
                break;
            default:
                break;
        }
    }

    // Shows the View for each selectedpack
    public void DidSelectIAPPack(DataIAPPack pack)
    {
        if(pack == null)
        {
            return;
        }

        currentViewingPack = pack;

        ShowPackView();
    }

    public void ShowPackView()
    {
        // Effects swap only on the first show, so choosing another pack while the view is open
        // does not replay the tweens.
        if (!iapPackView.IsShowing)
        {
            for (int i = 0; i < panelInEffectGroups.Count; i++)
            {
                panelInEffectGroups[i].ResetTweensManual();
            }

            for (int i = 0; i < panelOutEffectGroups.Count; i++)
            {
                panelOutEffectGroups[i].Play();
            }
        }

       
        PackHighlightEffect.SetHighlightEffect(false);

        // ReloadTable is handed to the pack view as its callback.
        iapPackView.Show((int)currentViewingPack.id, ReloadTable);

        // Removed again in HidePackView, which every close path goes through.
        iapPackView.OnPackViewCloseRequest += OnPackViewCloseRequest;
    }

    private void OnPackViewCloseRequest()
    {
        HidePackView(true);
    }

    /// <summary>
    /// panelsIn is true when closing the pack but staying on this screen, and false when leaving
    /// it. The highlight reset, Hide and unsubscribe run even if the view was not showing.
    /// </summary>
    public void HidePackView(bool panelsIn)
    {
        if (iapPackView.IsShowing)
        {
            for (int i = 0; i < panelOutEffectGroups.Count; i++)
            {
                panelOutEffectGroups[i].ResetTweensManual();
            }

            if (panelsIn)
            {
                for (int i = 0; i < panelInEffectGroups.Count; i++)
                {
                    panelInEffectGroups[i].Play();
                }
            }
        }

        PackHighlightEffect.SetHighlightEffect(true);

        iapPackView.Hide();

        iapPackView.OnPackViewCloseRequest -= OnPackViewCloseRequest;
    }

    private void OnExternalBackButtonClick()
    {
        // Back is ignored during a purchase.
        if(UnityIAP.IsPurchasing)
        {
            return;
        }

        Back();
    }

    public override void Back()
    {
        if (UnityIAP.IsPurchasing)
        {
            return;
        }

        // If the pack view is showing, back button should hide it
        if (iapPackView.IsShowing)
        {
            // Back first closes an open pack view; only a second press leaves the screen.
            this.HidePackView(true);
            return;
        }
        
        // Popping is skipped while the navigation stack is mid-transition.
        if (NavigationController == null || NavigationController.IsInTransition)
        {
            return;
        }

        NavigationController.PopViewController(true);

        base.Back();
    }

    #endregion

    public void OnRideSelectionButtonClick()
    {
        rideSelectionViewController.SetSelection(LevelSelectionType.None, SelectionViewController.SelectionType.Ride);
        NavigationController.PopAndPushViewController(rideSelectionViewController);
    }

    private void OnGoToStoreGold()
    {
        storeViewController.SetAutoNavigateTo(1); 
        NavigationController.PushViewController(storeViewController);
    }

    private void OnGoToStoreDiamonds()
    {
        storeViewController.SetAutoNavigateTo(0);
        NavigationController.PushViewController(storeViewController);
    }

    public void OnIAPPurchaseButtonClick()
    {
        if (UnityIAP.IsPurchasing)
        {
            Debug.LogError("Already purchasing!");
            return;
        }

        // A missing pack or empty product id triggers IAP reinitialisation and a no-internet popup
        // instead of a purchase.
        if (currentViewingPack == null || string.IsNullOrEmpty(currentViewingPack.iap))
        {
            Singleton<UnityIAP>.Instance.ReInitialize();
            PopupUtil.Show("error_nointernet");
            return;
        }

        // Set before starting so repeated taps are rejected; OnIAPPurchaseCallback clears it on
        // both outcomes. The pack id is captured here so the callback rewards the pack that was
        // bought even if currentViewingPack changes meanwhile.
        UnityIAP.IsPurchasing = true;
        int currentId = (int)currentViewingPack.id;

        if (UnityIAP.CanMakePayments)
        {
            objectPurchasingOverlay.SetActive(true);
            UnityIAP.Purchase(currentViewingPack.iap, (string msg) => OnIAPPurchaseCallback(msg, currentId));

        }
        else
        {
            // Without payment support the callback runs at once with a failure reason name, which
            // does not parse as an integer and so takes the error path.
            OnIAPPurchaseCallback(UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable.ToString(), currentId);
        }
    }

    private void OnIAPPurchaseCallback(string msg, int identifier)
    {
        
        objectPurchasingOverlay.SetActive(false);
        UnityIAP.IsPurchasing = false;

        int result = 0;
        // Success is any message that parses as an integer; the parsed value itself is unused.
        if (int.TryParse(msg, out result))
        {
            // The reward is built only from the pack's reward string, passed in otherPrizes.
            string packRewardString = DataIAPPackModel.GetPackRewardString(identifier);

            DataReward reward = new DataReward
            {
                otherPrizes = packRewardString
            };

            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, reward, "Pack Selection");

            this.HidePackView(true);
            // ReloadTable calls HidePackView(true) again before refreshing the table.
            ReloadTable();
        }
        else
        {
            Debug.LogError("OnPurchaseCallback: " + msg);
            UnityIAP.ShowErrorPopupForMessage(msg);
        }
    }


    void ReloadTable()
    {
        // The pack view is closed before the table reloads, which covers the case where the pack
        // view itself calls this.
        HidePackView(true);

        iapPackTableView.ReloadTable();
    }
}

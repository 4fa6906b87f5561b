/*
 * Wraps the store's table view and its tab bar. It shows the tab bar while the store is visible
 * and scrolls the table to the cell type that matches the chosen tab. The view installs and
 * removes the shared back handler on appear and disappear, like the other views. It also exposes a
 * purchasing overlay, which callers show and hide around a purchase. While that overlay is active,
 * Back does nothing, and an open instant-buy-diamonds popup is closed before the view itself is
 * popped.
 */
using System;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public sealed class StoreViewController : TSViewController
{
    [SerializeField] private StoreTableViewHandler tableViewHandler;
    [SerializeField] private TabBarMenuHandler storeTabBar;
    [SerializeField] private Image imagePurchasingOverlay;

    private Action externalBackButtonAction;

    private PlayerData PlayerData => GameController.PlayerData;

    private ParsedDataSheet DataSheet => GameController.DataSheet;

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        storeTabBar.gameObject.SetActive(true);
        // Subscribed on appear and removed on disappear, so the handler is attached once per
        // visible period.
        storeTabBar.onTabBarSelectionChanged += StoreTabBar_onTabBarSelectionChanged;
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = OnExternalBackButtonClick;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;
    }

    private void StoreTabBar_onTabBarSelectionChanged(int index)
    {
        // The tab index is passed straight through as the table's cell type, so the tab order must
        // match the cell-type numbering.
        tableViewHandler.SnapToCellType(index, false);
    }

    public override void ViewWillDisappear(bool animated)
    {
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }
        storeTabBar.gameObject.SetActive(false);
        storeTabBar.onTabBarSelectionChanged -= StoreTabBar_onTabBarSelectionChanged;

        base.ViewWillDisappear(animated);
    }

    private void OnExternalBackButtonClick()
    {
        NavigationController.PopViewController(true);
    }

    /// <summary>
    /// Passes the target on to the table handler, which decides when the navigation is applied.
    /// </summary>
    public void SetAutoNavigateTo(int type)
    {
        tableViewHandler.SetAutoNavigateTo(type);
    }

    public void NavigateTo(int type, bool instant = true)
    {
        tableViewHandler.SnapToCellType(type, instant);
    }

    public void ShowPurchasingOverlay()
    {
        imagePurchasingOverlay.gameObject.SetActive(true);
    }

    public void HidePurchasingOverlay()
    {
        imagePurchasingOverlay.gameObject.SetActive(false);
    }

    public override void Back()
    {
        // While the overlay is up, the back action is swallowed.
        if (imagePurchasingOverlay.gameObject.activeSelf)
        {
            // We don't allow pop when purchasing through IAP
            return;
        }

        // An open diamonds popup takes the back press and is hidden, and the view stays.
        if (tableViewHandler.instantBuyDiamondsPopupView.IsShowing)
        {
            tableViewHandler.instantBuyDiamondsPopupView.Hide();
            return;
        }

        base.Back();
    }
}

// What the store, selection and pack screens need wired in the menu: the store screen with its
// table, cell prefabs and popups, made whole here (placeholders alone stop a few levels deep).
using System.Reflection;
using FENRIREX;
using UnityEngine;
using static SceneKit;
using Object = UnityEngine.Object;

public static class StoreWiring
{
    public static void Register()
    {
        MenuScenes.MainMenuBuilt += Wire;
    }

    static void Wire(TSNavigationController navigation, MainMenuViewController mainMenu)
    {
        StoreViewController store = BuildStore(navigation);
        mainMenu.Set("storeViewController", store);
        SelectionViewController selection = mainMenu.Get<SelectionViewController>("selectionViewController");
        selection.Set("storeViewController", store);
        mainMenu.Get<LevelSelectionViewController>("levelSelectionViewController").Set("storeViewController", store);
        selection.Set("instantBuyCurrencyPopupView", InstantBuyPopup(selection))
            .Set("storeIAPPopupView", Make<IAPStoreView>("IAPStoreView", selection))
            .Set("iapPackView", Make<IAPPackView>("IAPPackView", selection))
            .Set("packPreviewView", PackPreview(selection))
            .Set("tryOutOfferPopup", Make<TryOutOfferPopup>("TryOutOfferPopup", selection))
            .Set("tryOutRecommandedRideOrCharacterPopup", RecommendedPopup(selection))
            .Set("recommendedBoostView", Make<SelectionRecommendedBoostView>("SelectionRecommendedBoostView", selection));
        FillNested(selection.tryOutOfferPopup, "buttonContainerGoldDiamondBuySkin");
        FillNested(selection, "buttonContainerGoldDiamondBuySkin");
        FillNested(selection, "buttonContainerOnlyDiamondBuySkin");
        // The cells are prefabs: only their copies in the scroller show.
        var table = selection.Get<SelectableTableViewHandler>("tableView");
        table.Get<SelectableTableViewCell>("cellPrefab").gameObject.SetActive(false);
        table.Get<SelectableTableViewCell>("packCellPrefab").gameObject.SetActive(false);
        // A cell's sale text sits in its sale banner, shown and hidden with it.
        foreach (var cell in new[] { table.Get<SelectableTableViewCell>("cellPrefab"), table.Get<SelectableTableViewCell>("packCellPrefab") })
        {
            cell.Get<UnityEngine.UI.Text>("textOnSale").transform.SetParent(cell.Get<GameObject>("onSaleBanner").transform, false);
        }
        // The ride screen's Start, a button as the scene wires it. A menu built again finds the
        // selection screen of the one before, its Start already wired.
        var start = selection.Get<SelectionStartController>("selectionStartController");
        var buttonStart = start.Get<GameObject>("buttonStart");
        if (buttonStart.GetComponent<UnityEngine.UI.Button>() == null)
        {
            buttonStart.name = "ButtonSelectionStart";
            buttonStart.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(start.OnStartButtonClick);
        }
        // Beside the menu, not in it: the menu hides itself while the pack preview shows.
        mainMenu.Set("timedPackView", BuildTimedOffers(navigation));
        // The stats bar's "+" buttons hide the menu's offers and go to the store.
        mainMenu.Get<PlayerStatsViewController>("playerStatsViewController").Set("timedPackView", mainMenu.Get<LimitedTimeOfferView>("timedPackView"))
            .Set("storeViewController", store);
        mainMenu.Set("promoscreenShower", BuildPromoShower(navigation));
    }

    /// The try-out offer of the level's recommended ride or character, with its stat lines.
    static TryOutRecommandedRideOrCharacterPopup RecommendedPopup(Component parent)
    {
        var popup = Make<TryOutRecommandedRideOrCharacterPopup>("TryOutRecommendedPopup", parent);
        foreach (string kind in new[] { "Ride", "Character" })
        {
            foreach (string stat in new[] { "statOne", "statTwo", "statThree" })
            {
                FillNested(popup, stat + kind);
            }
        }
        return popup;
    }

    /// The pack preview of the selection screen, with its two purchase buttons.
    static PackPreviewViewController PackPreview(Component parent)
    {
        var preview = Make<PackPreviewViewController>("PackPreviewViewController", parent);
        FillNested(preview, "buttonPurchaseNormal");
        FillNested(preview, "buttonPurchaseSale");
        return preview;
    }

    /// A not-enough-diamonds popup, with the two purchase buttons of its diamond offer.
    internal static IAPInstantBuyCurrencyPopupView InstantBuyPopup(Component parent)
    {
        var popup = Make<IAPInstantBuyCurrencyPopupView>("IAPInstantBuyCurrencyPopupView", parent);
        FillNested(popup, "buttonBuyWithMoney");
        FillNested(popup, "buttonBuyWithDiscount");
        return popup;
    }

    /// The promo popups shown on return to the menu: the pack preview popup with its pack view.
    static PromoScreenShower BuildPromoShower(Component parent)
    {
        var promo = Make<PromoScreenShower>("PromoScreenShower", parent);
        var popup = Make<PackPopupViewController>("PackPopupViewController", promo);
        popup.Set("iapPackView", Make<IAPPackView>("PackPopupPackView", popup));
        return promo.Set("packpopupViewController", popup);
    }

    /// The main menu's limited-time offer buttons and the popups they open.
    static LimitedTimeOfferView BuildTimedOffers(Component parent)
    {
        var offers = Make<LimitedTimeOfferView>("LimitedTimeOfferView", parent);
        return offers.Set("packButtonView1", Make<IAPPackView>("PackOfferButton1", offers))
            .Set("packButtonView2", Make<IAPPackView>("PackOfferButton2", offers))
            .Set("storeButtonView", Make<IAPStoreView>("StoreOfferButton", offers))
            .Set("fallbackPackbuttonView", Make<IAPPackView>("FallbackPackButton", offers))
            .Set("packItemPopup", Make<IAPPackView>("PackOfferPopup", offers))
            .Set("storeItemPopup", Make<IAPStoreView>("StoreOfferPopup", offers));
    }

    /// The store screen: its table of cells from the data sheet, and its not-enough-currency popups.
    static StoreViewController BuildStore(TSNavigationController navigation)
    {
        var store = Make<StoreViewController>("StoreViewController", navigation);
        var handler = Make<StoreTableViewHandler>("StoreTableViewHandler", store);
        var cell = Make<StoreTableViewCell>("StoreTableViewCell", handler);
        var packCell = Make<StoreTableViewCell>("StorePackTableViewCell", handler);
        handler.instantBuyDiamondsPopupView = InstantBuyPopup(store);
        handler.storeIAPPopupView = Make<IAPStoreView>("IAPStoreView", store);
        handler.Set("storeViewController", store)
            .Set("cellPrefab", cell)
            .Set("packCellPrefab", packCell)
            .Set("enhancedScroller", Make<EnhancedUI.EnhancedScroller.EnhancedScroller>("StoreScroller", handler));
        store.Set("tableViewHandler", handler)
            .Set("storeTabBar", Make<TabBarMenuHandler>("StoreTabBar", store))
            .Set("imagePurchasingOverlay", Make<UnityEngine.UI.Image>("ImagePurchasingOverlay", store));
        // The cells are prefabs: only their copies in the scroller show. The overlay shows only while an IAP purchase runs.
        cell.gameObject.SetActive(false);
        packCell.gameObject.SetActive(false);
        store.Get<UnityEngine.UI.Image>("imagePurchasingOverlay").gameObject.SetActive(false);
        return store;
    }

    /// A scene gives the objects of a serialized plain class held in a field too: each empty one
    /// becomes a child named after its field.
    internal static void FillNested(Component owner, string field)
    {
        object holder = owner.Get<object>(field);
        if (holder == null)
        {
            holder = System.Activator.CreateInstance(owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FieldType);
            owner.Set(field, holder);
        }
        foreach (FieldInfo f in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            bool isObject = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
            if (!isObject || f.GetValue(holder) as Object != null)
            {
                continue;
            }
            var child = new GameObject(f.Name, typeof(RectTransform));
            child.transform.SetParent(owner.transform, false);
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(holder, child);
            }
            else
            {
                f.SetValue(holder, child.AddComponent(f.FieldType));
            }
        }
    }
}

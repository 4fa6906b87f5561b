// Promo popups, character and ride selection, and the store, run from the start.
using System.Linq;
using FENRIREX;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StoreTests
{
    /// <summary>
    /// Reads GameController.PlayerData on every access, so after a new session starts it returns
    /// that session's player and not the one from an earlier session.
    /// </summary>
    static PlayerData Player => GameController.PlayerData;

    /// A player past the tutorial (finished the way the game stores it), started again at the menu.
    static GameSession StartAfterTutorial()
    {
        string dataDir;
        using (var first = GameSession.Start())
        {
            dataDir = first.DataDir;
            Singleton<TutorialManager>.Instance.EndTutorial();
        }
        // The first session is disposed before this one opens on the same directory, so the check
        // below only passes if the ended tutorial was saved and read back. The caller owns the
        // returned session and must dispose it.
        var game = GameSession.Start(dataDir);
        Assert.False(TutorialManager.ShouldPlayTutorial);
        return game;
    }

    /// <summary>
    /// Picks the navigation controller whose GameObject is named "GUI"; First throws when there is
    /// none, so a missing GUI fails the calling test at this point.
    /// </summary>
    static TSNavigationController Navigation => Object.FindObjectsOfType<TSNavigationController>().First(n => n.name == "GUI");

    /// <summary>
    /// The cast throws if the root view controller is not the main menu.
    /// </summary>
    static MainMenuViewController Menu => (MainMenuViewController)Navigation.rootViewController;

    /// The store, opened by the stats bar's "+", once its table has made its cells.
    static StoreViewController OpenStore(GameSession game)
    {
        var store = Menu.Get<StoreViewController>("storeViewController");
        // Any running transition is waited out before clicking, so the click is not lost while the
        // navigation is moving.
        game.RunUntil(() => !Navigation.IsInTransition);
        Menu.Get<PlayerStatsViewController>("playerStatsViewController").OnGoldAddButtonClick();
        // Waits until the store is on top, has finished its transition and at least one cell
        // exists, because StoreCell and HostCommands lookups find nothing before the table has
        // filled.
        game.RunUntil(() => Navigation.TopViewController == store && !store.IsInTransition && Object.FindObjectsOfType<StoreTableViewCell>().Length > 0);
        return store;
    }

    static StoreTableViewCell StoreCell(string category, int index = 0)
    {
        // Filters the live cells by the category of their cached product data and takes the
        // index-th match in the order FindObjectsOfType returns; ElementAt throws when fewer
        // match, for example when the "video" cell has been removed.
        return Object.FindObjectsOfType<StoreTableViewCell>()
            .Where(c => c.Get<StoreProductData>("cachedData").category == category)
            .ElementAt(index);
    }

    /// <summary>
    /// Read fresh on each access, so tests copy the value before an action and compare against it
    /// afterwards.
    /// </summary>
    static int Gold => (int)Player.Currencies.currencyData.goldAmount;

    static int Diamonds => (int)Player.Currencies.currencyData.diamondAmount;

    [Fact]
    public void Gold_bought_with_diamonds_in_the_store_is_saved()
    {
        string dataDir;
        int gold, diamonds;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            var store = OpenStore(game);
            // Diamonds are added before the balances are copied, so expectations are relative to
            // whatever the player had: with 5 diamonds and 300 gold here, 30 and 300 are copied
            // and 20 and 1300 are expected after the purchase.
            Player.Currencies.AddDiamonds(25, "test", "test");
            gold = Gold;
            diamonds = Diamonds;
            // The fourth of the store's cells, as `look` lists them without a network (no video cell), sells gold for diamonds.
            var item = HostCommands.Find("StoreTableViewCell#4").GetComponent<StoreTableViewCell>().Get<StoreProductData>("cachedData");
            Assert.Equal("gold", item.category);
            Assert.Equal(10, (int)item.diamondCost);
            // Send is expected to return true, showing the named cell was found and the method was
            // called.
            Assert.True(HostCommands.Send("StoreTableViewCell#4", "OnPurchaseClicked", null));
            // 120 frames give the purchase time to take effect before the balances are read.
            game.Frames(120);
            Assert.Equal(diamonds - 10, Diamonds);
            Assert.Equal(gold + 1000, Gold);
            // The store is popped and the navigation left idle before the session is disposed.
            store.Back();
            game.RunUntil(() => Navigation.TopViewController != store && !Navigation.IsInTransition);
        }
        using (var game = GameSession.Start(dataDir))
        {
            Assert.Equal(diamonds - 10, Diamonds);
            // Gold is checked only as at least the bought amount, allowing more but not less,
            // while diamonds must match exactly.
            Assert.True(Gold >= gold + 1000);
        }
    }

    static SelectionViewController OpenRideSelection(GameSession game)
    {
        var selection = Menu.Get<SelectionViewController>("selectionViewController");
        Menu.OnRideSelectButtonClick();
        // Waits until the selection screen is on top and settled, then runs 60 more frames before
        // returning it.
        game.RunUntil(() => Navigation.TopViewController == selection && !selection.IsInTransition);
        game.Frames(60);
        return selection;
    }

    [Fact]
    public void A_ride_bought_with_gold_is_unlocked_selected_and_saved()
    {
        string dataDir;
        int gold;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            var selection = OpenRideSelection(game);
            Player.Currencies.AddGold(2000, "test", "test");
            // Copied after the 2000 gold is added, so the Quad's price is checked as a difference
            // from this value.
            gold = Gold;
            // The second ride's cell selects it; the third is the Quad, not owned yet.
            Assert.True(HostCommands.Send("cellPrefab#2", "OnCellClicked", null));
            game.Frames(15);
            Assert.Equal("RI_Kart", (string)Player.RideSkinSelections.mainSelectedSkin.identifier);
            Assert.True(HostCommands.Send("cellPrefab#3", "OnCellClicked", null));
            game.Frames(15);
            // Confirms the Quad is not owned before the purchase, so the later NotNull shows the
            // purchase unlocked it.
            Assert.Null(Player.RideUnlocks.GetRideById("RI_Quad"));
            selection.OnPurchaseSkinButtonClick("gold");
            game.Frames(5);
            Assert.NotNull(Player.RideUnlocks.GetRideById("RI_Quad"));
            // The Quad costs 1500 gold: with 2400 gold copied, 900 remain.
            Assert.Equal(gold - 1500, Gold);
            // Buying also makes the Quad the main selected ride without a separate selection
            // click.
            Assert.Equal("RI_Quad", (string)Player.RideSkinSelections.mainSelectedSkin.identifier);
        }
        using (var game = GameSession.Start(dataDir))
        {
            // Both the unlock and the selection must survive a restart on the same data directory.
            Assert.NotNull(Player.RideUnlocks.GetRideById("RI_Quad"));
            Assert.Equal("RI_Quad", (string)Player.RideSkinSelections.mainSelectedSkin.identifier);
        }
    }

    /// Back to the menu from a race: the token tells the menu where to go on.
    static void ReturnToMenu(GameSession game)
    {
        // Set before the menu scene loads, since the menu reads it when it starts; callers then
        // wait for whatever screen they expect, because five frames only let loading begin.
        Player.navigateToToken = NavigateToType.Worldmap_From_Game;
        Singleton<GameController>.Instance.LoadMainMenuScene(false, true, false);
        game.Frames(5);
    }

    /// The pack preview that the menu shows first on return; the player closes it.
    static void ClosePackPreview(GameSession game)
    {
        PackPopupViewController popup = null;
        // The lambda assigns popup each time it runs, so when RunUntil returns, popup holds the
        // shown instance; FindObjectOfType returns null until the popup exists.
        game.RunUntil(() => (popup = Object.FindObjectOfType<PackPopupViewController>()) != null && popup.IsShowing);
        popup.Hide();
    }

    [Fact]
    public void On_return_to_the_menu_the_promos_show_in_turn_pack_preview_then_rate_then_app_promo()
    {
        using (var game = StartAfterTutorial())
        {
            ReturnToMenu(game);
            PackPopupViewController popup = null;
            game.RunUntil(() => (popup = Object.FindObjectOfType<PackPopupViewController>()) != null && popup.IsShowing);
            // The first return shows the pack preview, with the promo index and the preview pack
            // index both at 1.
            Assert.True(PromoScreenShower.IsShowingPreviewPopup);
            Assert.Equal(1, Player.PromotypeToShowIndex);
            Assert.Equal(1, Player.PreviewPackToShowIndex);
            popup.Hide();
            game.Frames(10);
            Assert.False(PromoScreenShower.IsShowingPreviewPopup);
            // Hiding the preview leaves the token at None, so the menu has used the return
            // request.
            Assert.Equal(NavigateToType.None, Player.navigateToToken);

            ReturnToMenu(game);
            RateAppPromoViewController rate = null;
            // Waits on the rate screen's own navigation controller, so the promo has finished
            // appearing before the checks.
            game.RunUntil(() => (rate = Object.FindObjectOfType<RateAppPromoViewController>()) != null && !rate.NavigationController.IsInTransition);
            Assert.False(PromoScreenShower.IsShowingPreviewPopup);
            Assert.True(Player.HasSeenUserRateAppToday);
            // Each return advances the promo index by one: 1 for the pack preview, 2 for the rate
            // promo, 3 for the app promo.
            Assert.Equal(2, Player.PromotypeToShowIndex);

            // The player rates; the app promo has its turn next.
            rate.OnPlayClicked();
            game.Frames(60);
            ReturnToMenu(game);
            AppPromoViewController app = null;
            game.RunUntil(() => (app = Object.FindObjectOfType<AppPromoViewController>()) != null && !app.NavigationController.IsInTransition);
            Assert.Equal(3, Player.PromotypeToShowIndex);
            app.OnNoThanksClicked();
            game.Frames(60);

            // At the rate promo's next turn, on a later day, the app promo shows in its place.
            Player.HasSeenUserRateAppToday = false;
            // Clearing the daily flag and setting the index back to 1 puts the next return on the
            // rate promo's turn again; with the earlier rating made, the app promo is expected and
            // no rate screen is found.
            Player.PromotypeToShowIndex = 1;
            ReturnToMenu(game);
            game.RunUntil(() => Object.FindObjectOfType<AppPromoViewController>() != null);
            Assert.Null(Object.FindObjectOfType<RateAppPromoViewController>());
        }
    }

    static string ShownPopup
    {
        get
        {
            // Returns the identifier of the popup controller's current active queued popup, or
            // null when none is active.
            var active = PopupController.Instance.Get<PopupController.QueuedPopup>("currentActivePopup");
            return active == null ? null : active.identifier;
        }
    }

    [Fact]
    public void Store_items_without_the_currency_open_the_instant_buy_popup_and_a_full_ticket_refill_is_refused()
    {
        using (var game = StartAfterTutorial())
        {
            var store = OpenStore(game);
            // Adding minus the balance sets diamonds to exactly zero whatever they were: from 37,
            // adding -37 leaves 0.
            Player.Currencies.AddDiamonds(-Diamonds, "test", "test");
            int gold = Gold;
            var handler = store.Get<StoreTableViewHandler>("tableViewHandler");
            // While the limited diamond offer runs, it is what the player is shown.
            Assert.True(Player.CooldownTimes.IsOnCooldown("limited_offer_diamonds"));
            // With no diamonds and the limited diamond offer on cooldown, buying gold opens the
            // IAP popup, not the instant-buy one.
            StoreCell("gold").OnPurchaseClicked();
            game.Frames(30);
            Assert.True(handler.storeIAPPopupView.IsShowing);
            Assert.False(handler.instantBuyDiamondsPopupView.IsShowing);

            // The IAP popup is hidden before the next click, so only the popup that click opens is
            // showing.
            handler.storeIAPPopupView.Hide();
            // Setting the cooldown to DateTime.MinValue ends the offer, so the next gold click
            // takes the instant-buy path.
            Player.CooldownTimes.SetCooldown("limited_offer_diamonds", System.DateTime.MinValue);
            StoreCell("gold").OnPurchaseClicked();
            game.Frames(30);
            var instantBuy = handler.instantBuyDiamondsPopupView;
            Assert.True(instantBuy.IsShowing);
            Assert.Equal("NOT ENOUGH DIAMONDS", instantBuy.Get<UnityEngine.UI.Text>("titleText").text);
            // Opening the instant-buy popup spends nothing: gold is unchanged and diamonds stay at
            // 0.
            Assert.Equal(gold, Gold);
            Assert.Equal(0, Diamonds);

            instantBuy.Hide();
            Player.Currencies.AddDiamonds(20, "test", "test");
            // With 20 diamonds and tickets still full, the refill is refused by the max-tickets
            // popup and the 20 diamonds are kept.
            StoreCell("tickets").OnPurchaseClicked();
            game.Frames(30);
            Assert.Equal("PopupMaxTickets", ShownPopup);
            Assert.Equal(20, Diamonds);
        }
    }

    [Fact]
    public void An_unpaid_store_IAP_takes_the_failure_path_and_gives_nothing()
    {
        using (var game = StartAfterTutorial())
        {
            var store = OpenStore(game);
            int diamonds = Diamonds;
            StoreCell("diamonds").OnPurchaseClicked();
            game.Frames(30);
            // The declined payment is logged and a generic error popup is shown.
            Assert.Contains(game.Log, l => l.Contains("OnPurchaseCallback: PaymentDeclined"));
            Assert.Equal("error_generic", ShownPopup);
            // The purchase flag is cleared and the purchasing overlay hidden, so the store accepts
            // input again, and the diamond balance is unchanged.
            Assert.False(UnityIAP.IsPurchasing);
            Assert.False(store.Get<UnityEngine.UI.Image>("imagePurchasingOverlay").gameObject.activeSelf);
            Assert.Equal(diamonds, Diamonds);
        }
    }

    [Fact]
    public void The_store_video_rewards_once_then_waits_out_its_cooldown()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        using (var game = StartAfterTutorial())
        {
            OpenStore(game);
            int gold = Gold;
            // The video's cell shows the gold it gives.
            Assert.Equal("200", StoreCell("video").Get<StoreProductData>("cachedData").title);
            StoreCell("video").OnPurchaseClicked();
            game.Frames(120);
            Assert.True(Player.CooldownTimes.IsOnCooldown("ad_watchToEarn_Store"));
            Assert.Equal(gold + 200, Gold);
            // After the reward the video cell is gone while its cooldown runs, so
            // StoreCell("video") would throw at this point.
            Assert.DoesNotContain(Object.FindObjectsOfType<StoreTableViewCell>(), c => c.Get<StoreProductData>("cachedData").category == "video");
        }
    }

    static void SelectRide(GameSession game, SelectionViewController selection, string identifier)
    {
        // Passes the data-sheet ride to the table's click handler instead of finding a cell on
        // screen.
        selection.Get<SelectableTableViewHandler>("tableView").OnCellClicked(GameController.DataSheet.Rides.GetRideById(identifier));
        game.Frames(5);
        // Checking the selection's current visual data makes a wrong identifier fail here rather
        // than in a later purchase.
        Assert.Equal(identifier, selection.Get<DataSelectable>("currentVisualData").identifier);
    }

    [Fact]
    public void A_ride_with_too_little_gold_opens_the_buy_gold_popup_and_stays_locked()
    {
        using (var game = StartAfterTutorial())
        {
            var selection = OpenRideSelection(game);
            // Adding 100 minus the balance leaves exactly 100: from 350 it adds -250. That is
            // short of the Quad's 1500 gold price.
            Player.Currencies.AddGold(100 - Gold, "test", "test");
            SelectRide(game, selection, "RI_Quad");
            selection.OnPurchaseSkinButtonClick("gold");
            game.Frames(5);
            Assert.True(selection.Get<IAPInstantBuyCurrencyPopupView>("instantBuyCurrencyPopupView").IsShowing);
            Assert.Null(Player.RideUnlocks.GetRideById("RI_Quad"));
            // The shortfall only opens the buy-currency popup: the Quad stays locked and no gold
            // is taken.
            Assert.Equal(100, Gold);
        }
    }

    [Fact]
    public void An_unpaid_ride_IAP_takes_the_failure_path_and_unlocks_nothing()
    {
        using (var game = StartAfterTutorial())
        {
            var selection = OpenRideSelection(game);
            SelectRide(game, selection, "RI_Monster");
            // The Monster is bought through IAP; with the payment declined it takes the same
            // failure path as the store's IAP.
            selection.OnIAPPurchaseButtonClick();
            game.Frames(10);
            Assert.Contains(game.Log, l => l.Contains("OnPurchaseCallback: PaymentDeclined"));
            Assert.Equal("error_generic", ShownPopup);
            Assert.False(UnityIAP.IsPurchasing);
            Assert.Null(Player.RideUnlocks.GetRideById("RI_Monster"));
        }
    }

    [Fact]
    public void A_ride_unlockable_by_video_is_unlocked_for_free_after_the_video()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        using (var game = StartAfterTutorial())
        {
            var selection = OpenRideSelection(game);
            int gold = Gold;
            SelectRide(game, selection, "RI_Scooter");
            // The video option must be available before it is used, or the unlock below would not
            // be reached.
            Assert.True(selection.IsVideoAvailable);
            selection.OnPurchaseSkinButtonClick("video");
            game.Frames(10);
            Assert.NotNull(Player.RideUnlocks.GetRideById("RI_Scooter"));
            Assert.Equal("RI_Scooter", (string)Player.RideSkinSelections.mainSelectedSkin.identifier);
            // The video unlock also selects the Scooter and takes no gold.
            Assert.Equal(gold, Gold);
        }
    }

    [Fact]
    public void Stat_upgrades_cost_gold_per_level_and_stop_at_the_maximum()
    {
        using (var game = StartAfterTutorial())
        {
            var selection = OpenRideSelection(game);
            SelectRide(game, selection, "RI_Bike");
            var boost = selection.Get<SelectionBoostView>("selectionBoostView");
            // Gold is set to zero and stat 1's boost view opened, so the first upgrade click
            // cannot be paid.
            Player.Currencies.AddGold(-Gold, "test", "test");
            selection.ShowBoostView(1);
            boost.OnUpgradeWithGoldButtonClick();
            game.Frames(5);
            Assert.True(selection.Get<IAPInstantBuyCurrencyPopupView>("instantBuyCurrencyPopupView").IsShowing);
            // The stat stays at its starting level of 3 while the buy-gold popup shows.
            Assert.Equal(3, Player.RideUnlocks.GetCurrentStatLevel("RI_Bike", 1));

            Player.Currencies.AddGold(20000, "test", "test");
            // Each click is checked right away with no frames run, so a gold upgrade raises the
            // level at once, one level per click, from 3 up to 10.
            for (int level = 4; level <= 10; level++)
            {
                boost.OnUpgradeWithGoldButtonClick();
                Assert.Equal(level, Player.RideUnlocks.GetCurrentStatLevel("RI_Bike", 1));
            }
            // 1000 + 1250 + ... + 2500 for levels 4 to 10
            Assert.Equal(20000 - 12250, Gold);
            // At level 10 a further click changes neither the level nor the gold, which stays at
            // 7750.
            boost.OnUpgradeWithGoldButtonClick();
            Assert.Equal(10, Player.RideUnlocks.GetCurrentStatLevel("RI_Bike", 1));
            Assert.Equal(20000 - 12250, Gold);
            // Stat 2 has not been touched by the stat 1 upgrades and is still at 3 before the
            // video.
            Assert.Equal(3, Player.RideUnlocks.GetCurrentStatLevel("RI_Bike", 2));
            // A video raises a stat for free, and its wallet event is sent.
            selection.PurchaseStatWithAd(2);
            game.Frames(5);
            Assert.Equal(4, Player.RideUnlocks.GetCurrentStatLevel("RI_Bike", 2));
            Assert.Contains(game.Log, l => l.Contains("walletInventory {reason=Reward Ads"));
        }
    }

    [Fact]
    public void A_pack_ride_opens_the_pack_and_its_preview_whose_unpaid_purchase_unlocks_nothing()
    {
        using (var game = StartAfterTutorial())
        {
            var selection = OpenRideSelection(game);
            var table = selection.Get<SelectableTableViewHandler>("tableView");
            // Finds the selectable data whose pack index is 1; First throws if the table has no
            // such pack cell.
            var packCell = table.Get<System.Collections.Generic.List<DataSelectable>>("selectables").First(d => d.cellPackIndex == 1);
            // Its cell's sale banner reads the discount, translated.
            Assert.Contains(Object.FindObjectsOfType<SelectableTableViewCell>(), c => c.Data == packCell && c.Get<UnityEngine.UI.Text>("textOnSale").text == "-50%");
            // No ride of the data sheet is on sale: no cell reads SALE.
            Assert.DoesNotContain("\"SALE\"", HostCommands.Look());
            table.OnCellClicked(packCell);
            game.Frames(5);
            var packView = selection.Get<IAPPackView>("iapPackView");
            Assert.True(packView.IsShowing);

            packView.OnPreviewPackButtonClick();
            game.Frames(5);
            var preview = selection.Get<PackPreviewViewController>("packPreviewView");
            Assert.True(preview.IsShowing);
            // The preview stage shows the pack's rides in turn.
            game.Frames(600);
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception"));

            preview.OnPurchasePack();
            game.Frames(10);
            Assert.Contains(game.Log, l => l.Contains("OnPurchaseCallback: PaymentDeclined"));
            Assert.False(UnityIAP.IsPurchasing);
            // With the payment declined, the Jeep stays locked and pack 1 is not recorded as
            // bought.
            Assert.Null(Player.RideUnlocks.GetRideById("RI_Jeep"));
            Assert.False(Player.Packs.DidBuyPack(1));

            // Closing with "no thanks" must hide the preview.
            preview.OnNoThanksClicked();
            game.Frames(5);
            Assert.False(preview.IsShowing);
        }
    }

    [Fact]
    public void A_character_is_selected_or_bought_with_diamonds_and_the_choice_is_saved()
    {
        string dataDir;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            var selection = Menu.Get<SelectionViewController>("selectionViewController");
            Menu.OnCharacterSelectButtonClick();
            game.RunUntil(() => Navigation.TopViewController == selection && !selection.IsInTransition);
            game.Frames(60);
            // The character button opens the same selection controller as the ride button, set to
            // the character type.
            Assert.Equal(SelectionViewController.SelectionType.Character, selection.selectionType);
            var table = selection.Get<SelectableTableViewHandler>("tableView");

            table.OnCellClicked(GameController.DataSheet.Characters.GetCharacterById("CH_Girl"));
            game.Frames(5);
            Assert.Equal("CH_Girl", (string)Player.CharacterSkinSelections.mainSelectedSkin.identifier);

            Player.Currencies.AddDiamonds(100, "test", "test");
            int diamonds = Diamonds;
            table.OnCellClicked(GameController.DataSheet.Characters.GetCharacterById("CH_Robot"));
            game.Frames(5);
            // Clicking a character the player does not own leaves the main selection on the Girl
            // until it is bought.
            Assert.Equal("CH_Girl", (string)Player.CharacterSkinSelections.mainSelectedSkin.identifier);
            selection.OnPurchaseSkinButtonClick("diamonds");
            game.Frames(5);
            Assert.NotNull(Player.CharacterUnlocks.GetCharacterById("CH_Robot"));
            // 60 taken; the first-character achievement gives a few back
            Assert.True(Diamonds <= diamonds - 60 + 10);
            Assert.Equal("CH_Robot", (string)Player.CharacterSkinSelections.mainSelectedSkin.identifier);

            // The Girl is selected again before disposal, so the reload checks that this later
            // choice was saved while the Robot stays owned.
            table.OnCellClicked(GameController.DataSheet.Characters.GetCharacterById("CH_Girl"));
            game.Frames(5);
        }
        using (var game = GameSession.Start(dataDir))
        {
            Assert.Equal("CH_Girl", (string)Player.CharacterSkinSelections.mainSelectedSkin.identifier);
            Assert.NotNull(Player.CharacterUnlocks.GetCharacterById("CH_Robot"));
        }
    }

    /// The ride selection as the level popup opens it, to start that level from.
    static SelectionViewController OpenRideSelectionForLevel(GameSession game, int level)
    {
        // The world index is derived from the level before SetSelection runs, so the selection is
        // set up for that level.
        Player.selectedLevelIndex = level;
        Player.selectedWorldIndex = GameController.DataSheet.Levels.GetWorldIndexForLevelIndex(level);
        var selection = Menu.Get<SelectionViewController>("selectionViewController");
        selection.SetSelection(LevelSelectionType.Normal, SelectionViewController.SelectionType.Ride);
        // Pushed onto the navigation directly instead of through the menu button.
        Navigation.PushViewController(selection, true);
        game.RunUntil(() => Navigation.TopViewController == selection && !selection.IsInTransition);
        // As with the menu route, 60 more frames run after the screen settles before it is
        // returned.
        game.Frames(60);
        return selection;
    }

    [Fact]
    public void A_locked_ride_tried_out_after_a_video_is_raced_then_offered_and_bought_with_diamonds()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        using (var game = StartAfterTutorial())
        {
            var selection = OpenRideSelectionForLevel(game, 1);
            SelectRide(game, selection, "RI_Tank");
            // The try-out needs the video option, so it must be available first.
            Assert.True(selection.IsVideoAvailable);
            selection.OnTryOutButtonClick();
            game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameTest");
            // The race runs with the Tank as the try-out ride while it is still not owned.
            Assert.Equal("RI_Tank", (string)Player.TryOuts.CurrentTryingOutIdentifier);
            Assert.Null(Player.RideUnlocks.GetRideById("RI_Tank"));
            game.Frames(30);

            // Back from the race to the world map: the try-out ends; the ride selection then offers it for sale.
            Singleton<GameController>.Instance.LoadMainMenuScene(false, true, false);
            ClosePackPreview(game);
            // No navigation token is set on this return; after the pack preview closes, the level
            // selection is waited for before the ride selection is opened again.
            game.RunUntil(() => Navigation.TopViewController is LevelSelectionViewController);
            selection = OpenRideSelectionForLevel(game, 1);
            game.RunUntil(() => selection.tryOutOfferPopup.IsShowing);
            // With the offer showing, the main ride is back to the Bike, so the try-out has ended.
            Assert.Equal("RI_Bike", (string)Player.RideSkinSelections.mainSelectedSkin.identifier);

            Player.Currencies.AddDiamonds(200, "test", "test");
            int diamonds = Diamonds;
            selection.tryOutOfferPopup.OnPurchaseWithDiamondsClick();
            game.Frames(10);
            Assert.NotNull(Player.RideUnlocks.GetRideById("RI_Tank"));
            // Only a decrease is checked, not the exact price.
            Assert.True(Diamonds < diamonds);
        }
    }

    [Fact]
    public void The_menu_shows_the_running_limited_time_offers_whose_unpaid_pack_purchase_fails()
    {
        using (var game = StartAfterTutorial())
        {
            // The first limited pack offer is already on cooldown right after the tutorial, so the
            // menu has a running offer to show.
            Assert.True(Player.CooldownTimes.IsOnCooldown("limited_offer_pack_1"));
            ReturnToMenu(game);
            ClosePackPreview(game);
            var offers = Menu.Get<LimitedTimeOfferView>("timedPackView");
            game.RunUntil(() => offers.IsShowing);
            Assert.True(offers.Get<IAPStoreView>("storeButtonView").IsShowing);

            offers.OnOpenPack1PopupClicked();
            var popup = offers.Get<IAPPackView>("packItemPopup");
            game.RunUntil(() => popup.IsShowing);
            popup.OnPurchaseButtonClick();
            game.Frames(10);
            Assert.Contains(game.Log, l => l.Contains("OnPurchaseCallback: PaymentDeclined"));
            Assert.False(UnityIAP.IsPurchasing);
            // The pack id is read from the offer view, so the check follows whichever pack the
            // first button opens.
            Assert.False(Player.Packs.DidBuyPack(offers.Get<int>("packId1")));
        }
    }

    [Fact]
    public void Starting_a_level_without_its_recommended_ride_offers_it_as_a_try_out_and_races_with_it()
    {
        using (var game = StartAfterTutorial())
        {
            // Level 3 recommends the Quad.
            var selection = OpenRideSelectionForLevel(game, 3);

            // Tapping start with the Bike selected shows the try-out offer instead of starting the
            // race, because level 3 recommends the Quad.
            Assert.True(HostCommands.Tap("ButtonSelectionStart"));
            var offer = selection.Get<TryOutRecommandedRideOrCharacterPopup>("tryOutRecommandedRideOrCharacterPopup");
            Assert.True(offer.IsShowing);
            offer.OnTryOutButtonClicked();
            game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameTest");
            Assert.Equal("RI_Quad", (string)Player.TryOuts.CurrentTryingOutIdentifier);
            // During the try-out the Quad is both the main selected ride and the try-out ride, but
            // it is not owned.
            Assert.Equal("RI_Quad", (string)Player.RideSkinSelections.mainSelectedSkin.identifier);
            Assert.Null(Player.RideUnlocks.GetRideById("RI_Quad"));

            // Back from the race, the offer to keep it, at half its diamond price: refused without the diamonds.
            Singleton<GameController>.Instance.LoadMainMenuScene(false, true, false);
            ClosePackPreview(game);
            game.RunUntil(() => Navigation.TopViewController is LevelSelectionViewController);
            selection = OpenRideSelectionForLevel(game, 3);
            game.RunUntil(() => selection.tryOutOfferPopup.IsShowing);
            // With zero diamonds the first purchase click must leave the Quad locked.
            Player.Currencies.AddDiamonds(-Diamonds, "test", "test");
            selection.tryOutOfferPopup.OnPurchaseWithDiamondsClick();
            game.Frames(5);
            Assert.Null(Player.RideUnlocks.GetRideById("RI_Quad"));
            Player.Currencies.AddDiamonds(100, "test", "test");
            selection.tryOutOfferPopup.OnPurchaseWithDiamondsClick();
            // No frames run between the click and this check, so the diamond purchase takes effect
            // at once.
            Assert.NotNull(Player.RideUnlocks.GetRideById("RI_Quad"));
            // Half of its 15 diamonds, rounded.
            Assert.Equal(100 - 8, Diamonds);
        }
    }
    [Fact]
    public void Starting_a_level_below_its_recommended_stats_offers_the_boost_whose_purchase_raises_them_and_races()
    {
        using (var game = StartAfterTutorial())
        {
            // Level 25 recommends 4 in every stat; the Bike and the Boy start at 3.
            var selection = OpenRideSelectionForLevel(game, 25);
            Assert.True(HostCommands.Tap("ButtonSelectionStart"));
            // Below the recommended stats, tapping start opens the recommended boost view and the
            // active scene stays the main menu.
            game.Frames(10);
            var boost = selection.Get<SelectionRecommendedBoostView>("recommendedBoostView");
            Assert.True(boost.IsShowing);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            Player.Currencies.AddDiamonds(1000, "test", "test");
            int diamonds = Diamonds;
            boost.OnBuyButtonClick();
            // Buying the boost starts the race, so the game scene is the sign the purchase went
            // through.
            game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameTest");
            Assert.True(Diamonds < diamonds);
            // Stats 1 to 3 of both the Bike and the Boy are raised from 3 to 4 by the one
            // purchase.
            for (int stat = 1; stat <= 3; stat++)
            {
                Assert.Equal(4, Player.RideUnlocks.GetCurrentStatLevel("RI_Bike", stat));
                Assert.Equal(4, Player.CharacterUnlocks.GetCurrentStatLevel("CH_Boy", stat));
            }
        }
    }
}

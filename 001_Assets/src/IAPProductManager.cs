/*
 * Registers the game's in-app products with Unity IAP, tracks when store set-up has finished, and
 * turns validated purchase receipts into game rewards. Initialize builds the product catalog once,
 * with the diamond list as consumables and every other list as non-consumables, and hands this
 * object to UnityPurchasing, which later calls back OnInitialized or OnInitializeFailed, then
 * ProcessPurchase or OnPurchaseFailed. Purchase stores one pending callback and the active product
 * id. ProcessPurchase validates the receipt, collects diamonds, packs, characters and rides for
 * each product id in it, and saves player data. Only after that save succeeds does it confirm the
 * transaction, send purchase or restore events, and invoke and clear the callback. It then starts
 * a retrying online save when the player has a login token.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections;
using System.Collections.Generic;
using System;

public class IAPProductManager : IStoreListener
{
    public static readonly string NoAdsProduct = "com.uphillrush.noads";

    /// <summary>
    /// Registered as consumables, so these can be bought repeatedly; IsStoreProduct checks
    /// membership in this list only.
    /// </summary>
    public static readonly string[] StoreProducts = new[]
    {
        "com.uphillrush.diamondpack2",
        "com.uphillrush.diamondpack3",
        "com.uphillrush.diamondpack4",
        "com.uphillrush.diamondpack5",
        "com.uphillrush.diamondpack6",
        "com.uphillrush.diamondsale",
        "com.uphillrush.diamondsale2"
    };

    /// <summary>
    /// Registered as non-consumables; ProcessPurchaseInternal matches these ids against the data
    /// sheet's pack rows to decide what to unlock.
    /// </summary>
    public static readonly string[] PackProducts = new[]
    {
        "com.uphillrush.alloutfits",
        "com.uphillrush.vehiclepack1",
        "com.uphillrush.vehiclepack2",
        "com.uphillrush.allvehiclepack",
        "com.uphillrush.alloutfitsvehiclespack",
        "com.uphillrush.starterpackgirl",
        "com.uphillrush.starterpackboy",
        "com.uphillrush.lifeguardpack",
        "com.uphillrush.armypack",
        "com.uphillrush.christmaspack"
    };

    public static readonly string[] CharacterProducts = new[]
    {
        "com.uphillrush.fireguy"
    };

    public static readonly string[] RideProducts = new[]
    {
        "com.uphillrush.goldenshark"
    };

    /// <summary>
    /// Index 0 is compared directly in ProcessPurchaseInternal to trigger the world unlock, so
    /// reordering this array changes which product does that.
    /// </summary>
    public static readonly string[] MiscProducts = new[]
    {
        "com.uphillrush.unlockallworlds"
    };

    /// <summary>
    /// Registered with the store like the packs, but GetProducts(false) filters them out through
    /// IsFakeProduct.
    /// </summary>
    public static readonly string[] FakeProducts = new[]
    {
        "com.uphillrush.starterpackboy_original",
        "com.uphillrush.starterpackgirl_original",
        "com.uphillrush.alloutfits_original",
        "com.uphillrush.vehiclepack1_original",
        "com.uphillrush.vehiclepack2_original",
        "com.uphillrush.allvehiclepack_original",
        "com.uphillrush.alloutfitsvehiclespack_original",
        "com.uphillrush.lifeguardpacksale",
        "com.uphillrush.allridespacksale",
        "com.uphillrush.allcharacterssale"
    };

    /// <summary>
    /// Created once on the first Initialize and reused, so calling Initialize again does not add
    /// the products a second time.
    /// </summary>
    private ConfigurationBuilder builder;
    /// <summary>
    /// Null until OnInitialized runs; Purchase, GetProducts and ConfirmPurchase branch on this.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider extensionProvider;

    /// <summary>
    /// Read from GameController on every access and may be null before player data has loaded,
    /// which ProcessPurchaseInternal checks before granting anything.
    /// </summary>
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    /// <summary>
    /// Set true after both success and failure, so it means that initialization has finished, not
    /// that the store is usable.
    /// </summary>
    public bool IsInitialised { get; private set; }

    public bool CanMakePayments
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Used by the SaveOnlineIAP coroutine to recognise its first run, which skips the retry delay.
    /// </summary>
    private const int C_IAP_RETRIES = 3;

    /// <summary>
    /// Each call starts a new asynchronous UnityPurchasing initialization with the same builder.
    /// </summary>
    public void Initialize()
    {
        if(builder == null)
        {
            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            for (int i = 0; i < StoreProducts.Length; i++)
            {
                builder.AddProduct(StoreProducts[i], ProductType.Consumable);
            }

            for (int i = 0; i < PackProducts.Length; i++)
            {
                builder.AddProduct(PackProducts[i], ProductType.NonConsumable);
            }

            for (int i = 0; i < CharacterProducts.Length; i++)
            {
                builder.AddProduct(CharacterProducts[i], ProductType.NonConsumable);
            }

            for (int i = 0; i < RideProducts.Length; i++)
            {
                builder.AddProduct(RideProducts[i], ProductType.NonConsumable);
            }

            for (int i = 0; i < MiscProducts.Length; i++)
            {
                builder.AddProduct(MiscProducts[i], ProductType.NonConsumable);
            }

            for(int i = 0; i < FakeProducts.Length; i++)
            {
                builder.AddProduct(FakeProducts[i], ProductType.NonConsumable);
            }
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        Debug.Log("IAPProductManager initializing UnityPurchasing");
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Returns an empty array until initialization has finished and a controller exists. With
    /// includeFake false it returns a filtered copy; otherwise it returns the controller's own
    /// product array.
    /// </summary>
    public Product[] GetProducts(bool includeFake)
    {
        if (!IsInitialised)
        {
            return new Product[] { };
        }

        if (storeController == null)
        {
            return new Product[] { };
        }

        if (!includeFake)
        {
            var list = new List<Product>(storeController.products.all);
            for (int i = 0; i < list.Count; i++)
            {
                if (IsFakeProduct(list[i].definition.id))
                {
                    // Decrementing i after removal makes the loop re-test the element that shifted
                    // into slot i. For example, with [A, Fake, B], removing at 1 sets i back to 0,
                    // and the increment then checks B at index 1.
                    list.RemoveAt(i--);
                }
            }
            return list.ToArray();
        }
        return storeController.products.all;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        extensionProvider = extensions;

        IsInitialised = true;
    }

    /// <summary>
    /// Leaves storeController null, so after a failure GetProducts still returns an empty array and
    /// Purchase answers its callback with null.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        IsInitialised = true; // Usually initialization fails because there is no internet, so can still load products from cache.
        Debug.LogError("Unity IAP initialization failed! Reason: " + error.ToString());
    }

    /// <summary>
    /// A null event still runs the full path with a null product, so no receipt is read and no
    /// product ids are collected.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if(e == null)
        {
            return ProcessPurchaseInternal(null);
        }
        else
        {
            return ProcessPurchaseInternal(e.purchasedProduct);
        }
    }

    /// <summary>
    /// Returns Complete when validation throws, which finishes the transaction without a reward. It
    /// returns Pending while player data or the data sheet is missing, and Pending otherwise,
    /// because confirmation happens later in the save callback through ConfirmPendingPurchase.
    /// </summary>
    private PurchaseProcessingResult ProcessPurchaseInternal(Product purchasedProduct)
    {
        Debug.Log("IAPProductManager::ProcessPurchase");
        // These five lists stay parallel: index i in each describes the same receipt entry, and
        // the event loop after saving relies on that.
        var purchasedProductIds = new List<string>();
        var purchasedProductTransactionIds = new List<string>();
        var originalTransactionIds = new List<string>();
        var originalPurchaseDates = new List<DateTime>();
        var purchasedPurchaseTokens = new List<string>();
        var validPurchase = true;

        // Validate throws IAPSecurityException for a receipt that fails the signature check
        // against the tangle data and the app identifier.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            IPurchaseReceipt[] result = null;

            if(purchasedProduct != null && purchasedProduct.receipt != null)
            {
                result = validator.Validate(purchasedProduct.receipt);
            }
            // With no product or no receipt, result stays null, the loop is skipped, and the
            // purchase counts as valid with zero ids.
            if (result != null)
            {
                Debug.Log("IAPProductManager::ProcessPurchase validating, receipt count = " + result.Length);
                for (int i = 0; i < result.Length; i++)
                {
                    // Depending on platform changes where Product ID comes from
                    var google = result[i] as GooglePlayReceipt;
                    if (google != null)
                    {
                        purchasedProductIds.Add(google.productID);
                        purchasedProductTransactionIds.Add(google.transactionID);
                        purchasedPurchaseTokens.Add(google.purchaseToken);

                        // Google Play receipts carry no separate original transaction, so the
                        // current transaction id and purchase date fill the restore fields.
                        originalTransactionIds.Add(google.transactionID);
                        originalPurchaseDates.Add(google.purchaseDate);
                        continue;
                    }

                    // For Cross Platform, Apple IAP reciepts may be nested in another receipt
                    var apple = result[i] as AppleInAppPurchaseReceipt;
                    if (apple != null)
                    {
                        purchasedProductIds.Add(apple.productID);
                        purchasedProductTransactionIds.Add(apple.transactionID);
                        // Apple receipts have no purchase token; the empty string keeps the token
                        // list the same length as the id list.
                        purchasedPurchaseTokens.Add(string.Empty);

                        originalTransactionIds.Add(apple.originalTransactionIdentifier);
                        originalPurchaseDates.Add(apple.originalPurchaseDate);
                        continue;
                    }
                }
            }

            Debug.Log("Receipt is valid.");

        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");

            validPurchase = false;
        }
        catch
        {
            Debug.Log("Unknown exception when trying to validate. not unlocking content");

            validPurchase = false;
        }

        Debug.Log("IAPProductManager::ProcessPurchase validation finished, id count = " + purchasedProductIds.Count);
        // An invalid purchase still answers and clears the pending callback, so the view can close
        // its overlay and a new Purchase can start.
        if (!validPurchase)
        {
            // Oopsie
            if (purchasingCallback != null)
            {
                purchasingCallback("invalid_purchase");
            }
            purchasingCallback = null;
            UnityIAP.ActivePurchasingIAP = null;

            for (int i = 0; i < purchasedProductIds.Count; i++)
            {
                SpilEvents.TrackIAPFailedEvent("invalid_purchase", purchasedProductIds[i]);
            }

            // Complete tells the store the transaction is finished, so it will not be delivered
            // again, and no reward is given.
            return PurchaseProcessingResult.Complete;
        }
        if (DataSheet == null || PlayerData == null) // Android Purchase on app start?
        {
            // Returning Pending leaves the transaction unconfirmed and skips all rewards; the
            // pending callback is neither called nor cleared on this path.
            return PurchaseProcessingResult.Pending;
        }

        // These accumulate across every product id in the receipt, so one save covers the whole
        // grant.
        int diamondsToGive = 0;
        var unlockablePacks = new List<int>();
        var unlockableCharacters = new List<string>();
        var unlockableRides = new List<string>();

        for (int i = 0; i < purchasedProductIds.Count; i++)
        {
            string productId = purchasedProductIds[i];

            // unlock all worlds
            if (productId == MiscProducts[0])
            {
                // Writes scores for levels 21 and 41 with the arguments shown and saves at once.
                // There is no continue afterwards, so the same id is still checked against the
                // diamond, pack, character and ride data.
                GameController.PlayerData.LevelScores.SetLevelScore(21, 0, 3600, false);
                GameController.PlayerData.LevelScores.SetLevelScore(41, 0, 3600, false);

                Singleton<GameController>.Instance.SavePlayerData(false);

                if (SingleSceneSingleton<WorldController>.Instance != null)
                {
                    SingleSceneSingleton<WorldController>.Instance.Refresh();
                }
            }

            // Add all diamonds
            var storeItems = DataSheet.StoreItems.data;
            // A product id matches a row through either its normal or its limited-offer iap. The
            // break stops at the first diamond row, so each receipt entry adds one row's value.
            // Two entries that each match a 100-diamond row give diamondsToGive = 200.
            for (int j = 0; j < storeItems.Count; j++)
            {
                if (storeItems[j].iap == productId || storeItems[j].limitedOfferIap == productId)
                {
                    if (storeItems[j].category == "diamonds")
                    {
                        Debug.Log("Unity IAP ADDING DIAMONDS TO GIVE. Adding: " + storeItems[j].value + ", productCount = " + purchasedProductIds.Count);
                        diamondsToGive += (int)storeItems[j].value;
                        break;
                    }
                }
            }

            // Unlock pack(s)
            var packs = DataSheet.IAPPacks.data;
            // There is no break here, so every pack row sharing this id is queued. Packs the
            // player already owns are skipped.
            for (int j = 0; j < packs.Count; j++)
            {
                if (packs[j].iap == productId || packs[j].limitedOfferIap == productId)
                {
                    if (!PlayerData.Packs.DidBuyPack((int)packs[j].id))
                    {
                        unlockablePacks.Add((int)packs[j].id);
                    }
                }
            }

            // Unlock character(s)
            var characterData = DataSheet.Characters.GetCharacterByIAP(productId);
            // A character match skips the ride lookup for this id, so one product unlocks either a
            // character or a ride, not both.
            if (characterData != null)
            {
                unlockableCharacters.Add((string)characterData.identifier);
                continue;
            }

            // Unlock ride(s)
            var rideData = DataSheet.Rides.GetRideByIAP(productId);
            if (rideData != null)
            {
                unlockableRides.Add((string)rideData.identifier);
                continue;
            }
        }

        // Unlock packs
        for (int i = 0; i < unlockablePacks.Count; i++)
        {
            // Granted in memory only, with the current UTC time; the single save below persists
            // it.
            PlayerData.Packs.PurchasePack(unlockablePacks[i], DateTime.UtcNow, SpilWalletUtil.Reason_IAP, "Store", false);
        }

        // Unlock characters
        for (int i = 0; i < unlockableCharacters.Count; i++)
        {
            // The character row is looked up again by identifier to get the group passed to
            // UnlockCharacter.
            var characterData = DataSheet.Characters.GetCharacterById(unlockableCharacters[i]);
            PlayerData.CharacterUnlocks.UnlockCharacter(characterData.identifier, (int)characterData.group, SpilWalletUtil.Reason_IAP, "Character Selection");
        }

        // Unlock rides
        for (int i = 0; i < unlockableRides.Count; i++)
        {
            var rideData = DataSheet.Rides.GetRideById(unlockableRides[i]);
            PlayerData.RideUnlocks.UnlockRide(rideData.identifier, (int)rideData.group, SpilWalletUtil.Reason_IAP, "Ride Selection");
        }

        // saveAutomatically is false so the diamonds are written by the same save as the unlocks.
        PlayerData.Currencies.AddDiamonds(diamondsToGive, SpilWalletUtil.Reason_IAP, "Store", saveAutomatically: false);
        PlayerData.purchasedAnyIAP = true;

        // Save to local & online data
        Singleton<GameController>.Instance.SavePlayerData(false, (bool success) => {

            // On a failed save only the diamond grant is reversed; the unlocks and purchasedAnyIAP
            // stay in memory. The transaction is not confirmed, so it remains pending with the
            // store.
            if(!success)
            {
                PlayerData.Currencies.AddDiamonds(-diamondsToGive, SpilWalletUtil.Reason_IAP, "Store", saveAutomatically: false);
                if (purchasingCallback != null)
                {
                    purchasingCallback("save_failed");
                }
                purchasingCallback = null;
                UnityIAP.ActivePurchasingIAP = null;
                for (int i = 0; i < purchasedProductIds.Count; i++)
                {
                    SpilEvents.TrackIAPFailedEvent("save_failed", purchasedProductIds[i]);
                }

                SpilWalletUtil.ResetWalletQueue(SpilWalletUtil.Reason_IAP);
                return;
            }

            // Confirm IAP
            ConfirmPurchase(purchasedProduct, purchasedProductIds);

            // Bounded by all three lists so an index can never run past any of them, though they
            // are filled in step.
            for (int i = 0; i < purchasedProductIds.Count && i < purchasedProductTransactionIds.Count && i < purchasedPurchaseTokens.Count; i++)
            {
                // An entry counts as a new purchase only when a purchase is in progress and its id
                // equals the one passed to Purchase. For example, when the active product is
                // diamondpack2 and the receipt holds diamondpack2 plus a pack id, the pack is
                // reported as a restore.
                if (UnityIAP.IsPurchasing && purchasedProductIds[i] == UnityIAP.ActivePurchasingIAP)
                {
                    SpilEvents.TrackIAPPurchasedEvent(purchasedProductIds[i], purchasedProductTransactionIds[i], purchasedPurchaseTokens[i]);
                    Debug.Log("sending purchase event because active purchasing IAP is same as purcahsed product: " + UnityIAP.ActivePurchasingIAP);
                }
                else
                {
                    // A default DateTime is reported if the dates list is shorter than the index.
                    DateTime originalPurchaseDate = new DateTime();
                    if (i < originalPurchaseDates.Count)
                    {
                        originalPurchaseDate = originalPurchaseDates[i];
                    }
                    SpilEvents.TrackIAPRestoredEvent(purchasedProductIds[i], originalTransactionIds[i], originalPurchaseDate);
                    Debug.Log("Assuming restore purchase event because we are not purchasing OR the activePurchasingIAP not same as purchased product");
                }
            }

            // Send wallet events
            SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_IAP);

            // Achievement
            AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_VIP, 100);

            // Callback
            if (purchasingCallback != null)
            {
                // The diamond count is sent as text, and "0" for non-diamond products.
                // IAPStoreView treats any numeric message as success and anything else as an error
                // code.
                purchasingCallback(diamondsToGive + "");
            }
            purchasingCallback = null;
            UnityIAP.ActivePurchasingIAP = null;

            if (!string.IsNullOrEmpty(PlayerData.LoginToken))
            {
                SaveOnlineIAP();
            }
        });

        // Returned before the save completes; the store keeps the transaction pending until
        // ConfirmPurchase runs in the callback above.
        return PurchaseProcessingResult.Pending;
    }

    private void SaveOnlineIAP()
    {
        // Starting at the same value as C_IAP_RETRIES makes the first attempt run without the
        // 5-second wait.
        var retries = 3;
        Singleton<UnityIAP>.Instance.StartCoroutine(SaveOnlineIAP(retries));
    }

    /// <summary>
    /// Each failed online save restarts this with retries one lower. Calls with 3, 2, 1 and 0 each
    /// save, so there are up to four attempts. The call with -1 waits and then stops. A lost login
    /// token ends the chain early.
    /// </summary>
    private IEnumerator SaveOnlineIAP(int retries)
    {
        if(retries != C_IAP_RETRIES)
        {
            yield return CoroutineUtil.WaitForSecondsRealtime(5);
        }

        if(string.IsNullOrEmpty(PlayerData.LoginToken))
        {
            yield break;
        }

        if(retries < 0)
        {
            yield break;
        }
        Singleton<GameController>.Instance.SavePlayerData(true, (bool onlineSuccess) => {
            Debug.Log("IAPProductManager::ProcessPurchase: Saving online result = " + onlineSuccess + ", retries = " + retries);
            if(!onlineSuccess)
            {
                Singleton<UnityIAP>.Instance.StartCoroutine(SaveOnlineIAP(--retries));
            }
        });
    }

    private void ConfirmPurchase(Product product, List<string> productIds)
    {
        if (storeController != null)
        {
            storeController.ConfirmPendingPurchase(product);
        }
        else
        {
            Debug.LogError("Unable to confirm purchase, storeController is null!");
        }

        for (int i = 0; i < productIds.Count; i++)
        {
            foreach (var iapProduct in storeController.products.all)
            {
                if (iapProduct.definition.id == productIds[i])
                {
                    if (storeController != null)
                    {
                        storeController.ConfirmPendingPurchase(product);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes the failure reason's enum name to the pending callback and clears it so another
    /// Purchase can start.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        if (purchasingCallback != null)
        {
            purchasingCallback(reason.ToString());
        }
        purchasingCallback = null;
    }

    /// <summary>
    /// One slot only: while it is non-null, Purchase rejects new requests with
    /// "already_purchasing".
    /// </summary>
    private Action<string> purchasingCallback;
    /// <summary>
    /// The callback is invoked without a null check, so callers must pass one. It gets null when
    /// the store is not ready, and otherwise a message later from ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void Purchase(string iap, Action<string> callback)
    {
        Debug.Log("IAPProductManager::Purchase: " + iap);
        if (storeController == null)
        {
            Debug.Log("IAPProductManager::Purchase: StoreController == null!");
            callback(null);
            return;
        }
        if (purchasingCallback != null)
        {
            Debug.LogWarning("Purchase \"" + iap + "\" called while already processing a purchase!");
            callback("already_purchasing");
            return;
        }
        UnityIAP.ActivePurchasingIAP = iap;
        purchasingCallback = callback;
        storeController.InitiatePurchase(iap);
    }

    public static bool IsStoreProduct(string productId)
    {
        for (int i = 0; i < StoreProducts.Length; i++)
        {
            if (productId == StoreProducts[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A linear scan of FakeProducts with ordinal string equality; a null id returns false.
    /// </summary>
    public static bool IsFakeProduct(string productId)
    {
        for (int i = 0; i < FakeProducts.Length; i++)
        {
            if (productId == FakeProducts[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only iPhone and tvOS builds do anything here. On other platforms the callback is never
    /// invoked. Restored transactions arrive through ProcessPurchase, and this callback only
    /// reports whether the restore request succeeded.
    /// </summary>
    public void RestorePurchases(Action<bool> callback)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS)
        {
            if (extensionProvider == null)
            {
                if (callback != null)
                {
                    callback.Invoke(false);
                }
                return;
            }
            extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((bool success) =>
            {
                if (callback != null)
                {
                    callback.Invoke(success);
                }
            });
        }
    }
}

/*
 * Fills one recycled store row from a StoreProductData record and runs the purchase that row
 * offers. SetData picks icons, price texts, buttons, highlights and the limited-offer timer from
 * the record's category string and cost fields. It also caches the owner handler and the record
 * for later clicks. OnPurchaseClicked then routes by category and cost into a rewarded video, an
 * in-game currency spend or a store purchase, and the isPurchasing flag blocks a second click
 * until that route ends. Update redraws the offer countdown while its container is shown, and a
 * successful store purchase or video ends with the owner reloading the list.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using SpilGames.Unity.Base.SDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public sealed class StoreTableViewCell : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    [SerializeField] private GameObject buttonNormal;
    [SerializeField] private GameObject buttonVideo;    

    [SerializeField] private Text textProductTitle;
    [SerializeField] private Image imageProductType;
    [SerializeField] private Text textProductDescription;

    /// <summary>
    /// Pairs a price button with its current and struck-out price labels; either label may be left
    /// unassigned, and SetTexts then skips it.
    /// </summary>
    [Serializable]
    public class PurchaseButton
    {
        public GameObject gameObject;
        public Text currentPrice;
        public Text oldPrice;

        public void SetTexts(string currentPriceText, string oldPriceText)
        {
            if (currentPrice != null) currentPrice.text = currentPriceText;
            if (oldPrice != null) oldPrice.text = oldPriceText;
        }
    }

    [SerializeField] private PurchaseButton purchaseButtonNormal;
    [SerializeField] private PurchaseButton purchaseButtonSale;

    [SerializeField] private Image imageProduct;
    [SerializeField] private Image imagePurchaseWith;

    [SerializeField] private GameObject buttonDiscount;
    [SerializeField] private Text textDiscount;

    [SerializeField] private PackIcons packIcons;

    [SerializeField] private GameObject imageAmountBanner;
    [SerializeField] private Text textAmountBannerValue;

    [SerializeField] private GameObject objectPackTimeLeft;
    [SerializeField] private Text textPackLimitedTimeValue;

    [SerializeField] private GameObject objectDescriptionContainer;

    [SerializeField] private GameObject objectDisablesAds;

    [SerializeField] private List<GameObject> specialHighlightObjects;

    /// <summary>
    /// Handler that created this cell; used for icon lookup, overlays, popups, snapping and list
    /// reloads.
    /// </summary>
    private StoreTableViewHandler owner;
    /// <summary>
    /// Record last passed to SetData; the purchase methods read its category, costs, iap and pack.
    /// </summary>
    private StoreProductData cachedData;
    /// <summary>
    /// Cooldown key whose remaining time the countdown shows and which a completed store purchase
    /// resets; SetData sets it only when the record is a limited offer.
    /// </summary>
    private string currentPackLimitedOfferKey;
    private string currentPackLimitedOfferIap;

    /// <summary>
    /// Seconds until the countdown text is next redrawn; Update counts it down in unscaled time.
    /// </summary>
    private float updateTicketRefreshCooldown = 0;
    /// <summary>
    /// True from a purchase click until its route finishes, so repeated taps during a purchase are
    /// ignored with an error log.
    /// </summary>
    private bool isPurchasing;

    /// <summary>
    /// Rebinds the cell to a record; the scroller reuses cells, so the visibility of the optional
    /// objects is set explicitly here rather than carried over from the previous row.
    /// </summary>
    public void SetData(StoreTableViewHandler owner, StoreProductData data)
    {
        this.owner = owner;
        cachedData = data;

        textProductTitle.text = data.title;
        // The category picks the small type icon, and "video" reuses the gold icon; a category
        // matching none of these, such as "pack", leaves the sprite unchanged, and the pack branch
        // below hides it.
        if (data.category == "diamonds") imageProductType.sprite = Resources.Load<Sprite>("GUI/General/Medium/diamond");
        else if (data.category == "gold" || data.category == "video") imageProductType.sprite = Resources.Load<Sprite>("GUI/General/Medium/gold");
        else if (data.category == "tickets") imageProductType.sprite = Resources.Load<Sprite>("GUI/General/Medium/ticket");
        else if (data.category == "noads") imageProductType.sprite = Resources.Load<Sprite>("GUI/General/Medium/noads");

        bool isAd = data.category == "video";
        bool isPack = data.category == "pack";
        bool isNoAds = data.category == "noads";

        // The ads label shows only to players who have never bought an IAP, only on cells that are
        // packs or cost real money, and never on the no-ads product itself.
        bool showDisableLabel = !PlayerData.purchasedAnyIAP && !isNoAds && (isPack || !string.IsNullOrEmpty(data.moneyCost));
        if(objectDisablesAds != null)
        {
            objectDisablesAds.gameObject.SetActive(showDisableLabel);
        }

        string currentPriceText = string.Empty;
        string oldPriceText = string.Empty;

        // The price branches are tried in order, so a record with both a money cost and a diamond
        // cost is priced in money; if none matches, both price texts stay empty.
        if (isAd)
        {
            currentPriceText = Singleton<TSLocalization>.Instance.GetTranslation("common_monotize_earn_btn");
            oldPriceText = currentPriceText;
            imagePurchaseWith.gameObject.SetActive(false);
            if (objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(false);
            }
        }
        else if (isPack)
        {
            currentPriceText = data.moneyCost;
            oldPriceText = data.oldMoneyCost;
            imagePurchaseWith.gameObject.SetActive(false);
            if (objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(false);
            }
        }
        else if (isNoAds)
        {
            currentPriceText = data.moneyCost;
            oldPriceText = data.oldMoneyCost;
            imagePurchaseWith.gameObject.SetActive(false);
            if (objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(false);
            }
        }
        else if(!string.IsNullOrEmpty(data.moneyCost)) //is money purchase then use value in $
        {
            currentPriceText = data.moneyCost;
            oldPriceText = data.oldMoneyCost;
            imagePurchaseWith.gameObject.SetActive(false);
            if (objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(false);
            }
        }
        else if(data.diamondCost > 0) //buy with diamonds
        {
            // Currency prices show the plain number next to a currency icon, with no struck-out
            // old price.
            currentPriceText = data.diamondCost.ToString();
            oldPriceText = null;
            imagePurchaseWith.gameObject.SetActive(true);
            if (objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(false);
            }
            imagePurchaseWith.sprite = Resources.Load<Sprite>("GUI/General/Medium/diamond");
        }
        else if(data.goldCost > 0) //buy with gold
        {
            currentPriceText = data.goldCost.ToString();
            oldPriceText = null;
            imagePurchaseWith.gameObject.SetActive(true);
            if (objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(false);
            }
            imagePurchaseWith.sprite = Resources.Load<Sprite>("GUI/General/Medium/gold");
        }

        // Non-pack rows show the configured icon looked up by image path; pack rows take their
        // thumbnail from PackIcons by pack id instead.
        if (!isPack)
        {
            Sprite imageSprite = owner.GetIconSprite(data.productImagePath);
            imageProduct.sprite = imageSprite;

            imageProductType.gameObject.SetActive(true);

            // Highlights light up when the record has an offer key whose cooldown is running,
            // which the handler treats as the offer being live.
            bool mySpecialPackIsAvailable = !string.IsNullOrEmpty(cachedData.limitedOfferKey) && PlayerData.CooldownTimes.IsOnCooldown(cachedData.limitedOfferKey);
            // For ordinary products a limited offer is recognised by having an old money price,
            // not by the key itself.
            bool isLimitedOffer = !string.IsNullOrEmpty(cachedData.oldMoneyCost);

            if (isLimitedOffer)
            {
                currentPackLimitedOfferKey = cachedData.limitedOfferKey;
            }

            if(objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(isLimitedOffer);
            }

            if(imageAmountBanner != null)
            {
                imageAmountBanner.SetActive(false);
            }

            //special highlights
            for (int i = 0; i < specialHighlightObjects.Count; i++)
            {
                GameObject go = specialHighlightObjects[i];
                if (go == null) continue;

                go.SetActive(mySpecialPackIsAvailable);
            }

            if(objectDescriptionContainer != null)
            {
                objectDescriptionContainer.SetActive(false);
            }
        }
        else
        {
            Sprite packImage = packIcons.GetSpriteThumbByPackId(data.pack.id);

            // A pack is highlighted only when its own highlightCell flag is set and it either has
            // no offer key or that key's cooldown is running; e.g. a flagged pack whose offer
            // cooldown has expired stays unhighlighted.
            bool highlightCell = string.IsNullOrEmpty(data.pack.limitedOfferKey) || PlayerData.CooldownTimes.IsOnCooldown(data.pack.limitedOfferKey);

            if(imageProduct != null)
            {
                imageProduct.sprite = packImage;
            }

            if(imageProductType != null)
            {
                imageProductType.gameObject.SetActive(false);
            }                

            bool isLimitedOffer = !string.IsNullOrEmpty(cachedData.pack.limitedOfferKey);

            if (objectPackTimeLeft != null)
            {
                objectPackTimeLeft.SetActive(isLimitedOffer);
            }

            if (imageAmountBanner != null)
            {
                imageAmountBanner.SetActive(data.pack.shouldShowBanner);
            }

            if (textAmountBannerValue != null)
            {
                // The banner shows the amount with a multiplication sign, e.g. a value of 3 reads
                // "3×".
                textAmountBannerValue.text = data.pack.bannerAmountValue + "×";
            }

            if (isLimitedOffer)
            {
                currentPackLimitedOfferKey = cachedData.pack.limitedOfferKey;
            }

            //special highlights
            for (int i = 0; i < specialHighlightObjects.Count; i++)
            {
                GameObject go = specialHighlightObjects[i];
                if (go == null) continue;

                go.SetActive(data.pack.highlightCell && highlightCell);
            }

            if(objectDescriptionContainer != null)
            {
                // The description box appears only for packs that define flavour text.
                objectDescriptionContainer.SetActive(!string.IsNullOrEmpty(data.pack.flavorTextKey));
            }
        }

        // Video rows replace the whole button set with the video button and never show a discount
        // badge.
        if (isAd)
        {
            buttonDiscount.SetActive(false);
            buttonVideo.SetActive(true);
            buttonNormal.SetActive(false);
        }
        else
        {
            buttonDiscount.SetActive(!string.IsNullOrEmpty(data.discount));
            buttonVideo.SetActive(false);
            buttonNormal.SetActive(true);
        }        

        textDiscount.text = data.discount;

        // An old money price selects the sale button, which shows both prices; otherwise the
        // normal button is used. Both get the same texts, so whichever one is active is current.
        bool hasOldPrice = !string.IsNullOrEmpty(data.oldMoneyCost);
        if (purchaseButtonNormal.gameObject != null) purchaseButtonNormal.gameObject.SetActive(!isAd && !hasOldPrice);
        if (purchaseButtonSale.gameObject != null) purchaseButtonSale.gameObject.SetActive(!isAd && hasOldPrice);

        purchaseButtonNormal.SetTexts(currentPriceText, oldPriceText);
        purchaseButtonSale.SetTexts(currentPriceText, oldPriceText);
    }

    /// <summary>
    /// Refreshes the countdown about five times a second (every 0.2 s of unscaled time, so it keeps
    /// running when the time scale is zero), and only while the countdown object is active.
    /// </summary>
    private void Update()
    {
        if (objectPackTimeLeft != null && objectPackTimeLeft.activeSelf)
        {
            if (updateTicketRefreshCooldown > 0)
            {
                updateTicketRefreshCooldown -= Time.unscaledDeltaTime;
                return;
            }
            if(textPackLimitedTimeValue != null) textPackLimitedTimeValue.text = GetPackOfferTimeLeft();
            updateTicketRefreshCooldown = 0.2f;
        }
    }

    /// <summary>
    /// Reads the seconds left on the offer cooldown and formats them; below one second it hides the
    /// countdown, which also stops Update from calling here again.
    /// </summary>
    private string GetPackOfferTimeLeft()
    {
        int remainingTimeCooldown = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(currentPackLimitedOfferKey);

        if (remainingTimeCooldown < 1)
        {
            objectPackTimeLeft.SetActive(false);
        }

        return TimeToStringUtil.SecondsToStringHHMMSS(remainingTimeCooldown);
    }

    /// <summary>
    /// Routes a click: category "video" plays an ad, an empty money cost spends in-game currency,
    /// and anything else goes through the store purchase.
    /// </summary>
    public void OnPurchaseClicked()
    {
        if (isPurchasing)
        {
            Debug.LogError("Already purchasing!");
            return;
        }

        isPurchasing = true;

        if(cachedData.category == "video")
        {
            HandleVideoProduct();
        }
        else
        {
            if (string.IsNullOrEmpty(cachedData.moneyCost))
            {
                PurchaseNonIAPProduct();                
            }
            else
            {
                // No store product was attached when the list was built, so the store is
                // reinitialised and a connection error popup is shown instead of purchasing.
                if(cachedData.iap == null) //this product doesnt have right information, try to re load iap products
                {
                    Singleton<UnityIAP>.Instance.ReInitialize();

                    PopupUtil.Show("error_nointernet", true);

                    isPurchasing = false;
                    return;
                }
                // Global purchase flag, cleared again in OnIAPPurchaseCallback.
                UnityIAP.IsPurchasing = true;

                //purchase
                if (UnityIAP.CanMakePayments)
                {
                    owner.ShowPurchasingOverlay();
                    UnityIAP.Purchase(cachedData.iap, OnIAPPurchaseCallback);
                }
                else
                {
                    // The failure reason's name is not numeric, so the callback takes its error
                    // branch and shows the matching popup.
                    OnIAPPurchaseCallback(PurchaseFailureReason.PurchasingUnavailable.ToString());
                }
            }
        }
    }

    /// <summary>
    /// In the editor the ad is skipped and treated as watched; on a device, availability is
    /// refreshed before the rewarded video is shown and the analytics event is logged.
    /// </summary>
    private void HandleVideoProduct()
    {
        if (Application.isEditor)
        {
            OnWatchedVideoAd(true);
            return;
        }

        owner.UpdateAdAvailability();

        SpilAds.Show(enumAdType.RewardVideo, OnWatchedVideoAd);

        FabricEvents.LogShowVideoAdEvent("Diamonds Button ( Store Screen )");
    }

    /// <summary>
    /// Rewards at most once per "ad_watchToEarn_Store" cooldown: the cooldown starts before the
    /// reward, so a repeat success in the same window only logs a warning. The closing availability
    /// refresh rebuilds the list, and the handler leaves out the video row while that cooldown
    /// runs.
    /// </summary>
    private void OnWatchedVideoAd(bool success)
    {
        isPurchasing = false;

        if (Application.isEditor)
            success = true;

        if (success)
        {
            if (!PlayerData.CooldownTimes.IsOnCooldown("ad_watchToEarn_Store"))
            {
                PlayerData.CooldownTimes.SetCooldownUtcNow("ad_watchToEarn_Store");
                SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Video, "Store", "ad_watchToEarn_Store");
            }
            else
            {
                Debug.LogWarning("Player watched ad, but the time indicates that player shouldn't have been able to watch the ad. NOT awarding...");
            }
        }
        owner.UpdateAdAvailability();
    }

    /// <summary>
    /// Spends diamonds and/or gold according to the record's costs, then grants gold or a ticket
    /// refill depending on category; each exit path clears isPurchasing.
    /// </summary>
    private void PurchaseNonIAPProduct()
    {
        if(cachedData.category == "tickets")
        {
            // A ticket purchase is refused when the player already holds enough tickets to meet
            // their maximum.
            int maxTickets = PlayerData.Experience.PlayerMaxTickets;
            if (PlayerData.Currencies.HasEnoughTicketsForValue(maxTickets))
            {
                PopupUtil.Show("PopupMaxTickets", true);
                isPurchasing = false;
                return;
            }
        }

        bool isBuyingWithDiamonds = cachedData.diamondCost > 0;
        bool isBuyingWithGold = cachedData.goldCost > 0;

        if (isBuyingWithDiamonds)
        {
            // When diamonds are short, the instant-buy flow opens if the handler has that view;
            // otherwise a popup opens and scrolls the list to type 0 when closed.
            if (!PlayerData.Currencies.HasEnoughDiamondsForValue(cachedData.diamondCost))
            {
                isPurchasing = false;
                if(owner.instantBuyDiamondsPopupView != null)
                {
                    ShowInstantBuyDiamondsPopup(cachedData.diamondCost);
                }
                else
                {
                    PopupUtil.Show("purchase_notenoughdiamonds", true, delegate()
                    {
                        owner.SnapToCellType(0, false);
                    });
                }
                return;
            }
            // Costs are deducted by adding a negative amount, e.g. a cost of 50 calls
            // AddDiamonds(-50, ...).
            PlayerData.Currencies.AddDiamonds(-cachedData.diamondCost, SpilWalletUtil.Reason_ItemBought, "Store", true);
        }
        if (isBuyingWithGold)
        {
            // When gold is short, the instant-buy view receives the gold cost with
            // ShowInstantBuyDiamondsPopup as its follow-up; without that view, a popup scrolls to
            // type 1 when closed.
            if (!PlayerData.Currencies.HasEnoughGoldForValue(cachedData.goldCost))
            {
                if(owner.instantBuyDiamondsPopupView != null)
                {
                    owner.instantBuyDiamondsPopupView.Show(cachedData.goldCost, true, ShowInstantBuyDiamondsPopup);
                }
                else
                {
                    PopupUtil.Show("purchase_notenoughgold", true, delegate()
                    {
                        owner.SnapToCellType(1, false);
                    });
                }

                isPurchasing = false;
                return;
            }
            PlayerData.Currencies.AddGold(-cachedData.goldCost, SpilWalletUtil.Reason_ItemBought, "Store", true);
        }

        // Gold products grant cachedData.value gold and ticket products grant a refill, both
        // through the reward manager.
        if(cachedData.category == "gold")
        {
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.FRVChestGold, new DataReward() { goldAmount = cachedData.value }, "Store");
        }
        else if(cachedData.category == "tickets")
        {
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.FRVChestGold, new DataReward() { otherPrizes = "ticket_refill" }, "Store");
        }

        isPurchasing = false;
    }

    /// <summary>
    /// Offers the limited diamond IAP instead of the plain instant-buy view when the store IAP view
    /// exists, the amount needed is at most 1850 and the "limited_offer_diamonds" cooldown is
    /// running. For example, needing 500 diamonds during the offer opens the offer, while needing
    /// 2000 opens instant buy.
    /// </summary>
    private void ShowInstantBuyDiamondsPopup(int nrOfDiamonds)
    {
        string limitedOfferIap = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");

        bool hasLimitedOffer = owner.storeIAPPopupView != null && nrOfDiamonds <= 1850 && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds");
        if(hasLimitedOffer)
        {
            owner.storeIAPPopupView.ShowPurchaseButton(limitedOfferIap, true);
        }
        else if(owner.instantBuyDiamondsPopupView != null)
        {
            owner.instantBuyDiamondsPopupView.Show(nrOfDiamonds);
        }
    }

    /// <summary>
    /// Completion handler for store purchases: a numeric message means success, and a non-numeric
    /// one is an error shown through UnityIAP.
    /// </summary>
    private void OnIAPPurchaseCallback(string msg)
    {
        owner.HidePurchasingOverlay();

        isPurchasing = false;
        UnityIAP.IsPurchasing = false;

        int numberOfDiamonds;
        if (int.TryParse(msg, out numberOfDiamonds))
        {
            DataReward reward;

            // A nonzero number is a diamond amount; zero means the purchase was a pack, whose
            // reward string is looked up by the cached pack id.
            if (numberOfDiamonds != 0)
            {
                reward = new DataReward() { diamondAmount = numberOfDiamonds };
            }
            else
            {
                string packRewardString = DataIAPPackModel.GetPackRewardString(cachedData.pack.id);
                reward = new DataReward() { otherPrizes = packRewardString };
            }

            if (!string.IsNullOrEmpty(currentPackLimitedOfferKey))
            {
                // Writes DateTime.MinValue as the cooldown for the bought offer, before player
                // data is saved and the reward granted.
                PlayerData.CooldownTimes.SetCooldown(currentPackLimitedOfferKey, DateTime.MinValue);
            }

            Singleton<GameController>.Instance.SavePlayerData();
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, reward, "Store");
            // Rebuilds the list so prices, offers and highlights reflect the purchase.
            owner.ReloadData();
        }
        else
        {
            Debug.LogError("OnPurchaseCallback: " + msg);
            UnityIAP.ShowErrorPopupForMessage(msg);
        }
    }
}

/*
 * Drives a single offer popup for one in-app product: it fills its image, title and price buttons
 * from the data sheet and the loaded store products, plays show and hide effects, runs a countdown
 * for limited offers, and starts the purchase. ShowPurchaseButton records the product, refreshes
 * the values, activates the object and runs ShowRoutine. Update then ticks the limited-offer timer
 * while the offer is visible. A button click goes to UnityIAP.Purchase, whose string answer comes
 * back to OnIAPPurchaseCallback: a number there means success, and anything else is shown as an
 * error.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPStoreView : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private bool disableWhenTimerIsOver;
    [SerializeField]
    private bool buyOnlyOncePerGameversion;

    [Header("Effects")]
    [SerializeField]
    private List<FENRIREX.TSEffectsGroup> inEffects;

    [SerializeField]
    private List<FENRIREX.TSEffectsGroup> outEffects;

    [Header("Discount objects")]
    [SerializeField]
    private GameObject discountObject;

    [Header("Buttons")]
    [SerializeField]
    private StoreTableViewCell.PurchaseButton purchaseButtonNormal;
    [SerializeField]
    private StoreTableViewCell.PurchaseButton purchaseButtonSale;

    [Header("Limited offer objects")]
    [SerializeField]
    private TSEffectsGroup limitedOfferInEffect;
    [SerializeField]
    private TSEffectsGroup limitedOfferOutEffect;
    [SerializeField]
    private Text textLimitedOfferTimeValue;

    [Header("Misc objects")]
    [SerializeField]
    private Image mainImage;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private GameObject objectPurchasingOverlay;
    [SerializeField]
    private StoreIcons storeIcons;
    [SerializeField]
    private GameObject objectAlsoRemovesAds;

    /// <summary>
    /// May be swapped for the limited-offer iap when the purchase button is clicked, while
    /// originalIap keeps the id the popup was opened with.
    /// </summary>
    private string iap;
    private string originalIap;
    private string currentPackLimitedOfferKey;
    private bool isShowingLimitedOffer;
    private bool closeOnButtonClicked;
    /// <summary>
    /// Seconds until the countdown text is next refreshed, counted down in Update.
    /// </summary>
    private float updateTicketRefreshCooldown;

    private System.Action onClose;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public bool IsShowing { get; private set; }

    private StoreProductData storeProductData;

    public void ShowPurchaseButton(string iap, bool closeOnButtonClicked = true, System.Action onClose = null)
    {
        // Returns before storing anything, so onClose is not kept and no effects play for an offer
        // already bought this version.
        if (buyOnlyOncePerGameversion && PlayerData.lastBoughtOffersPerGameVersion.Contains(iap))
        {
            return;
        }
        this.iap = iap;
        this.originalIap = iap;
        this.closeOnButtonClicked = closeOnButtonClicked;
        this.onClose = onClose;

        // Values are filled before the object is activated, so the first visible frame already
        // shows the right image and price.
        UpdateValues();

        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        StartCoroutine(ShowRoutine());
    }

    /// <summary>
    /// Returns the index of the first store row whose iap equals the current one, as text; a match
    /// in the third row gives "2". It returns an empty string when nothing matches.
    /// </summary>
    private string GetProductImagePath()
    {
        for(int i = 0; i < DataSheet.StoreItems.data.Count; i++)
        {
            var data = DataSheet.StoreItems.data[i];
            if(data == null)
            {
                continue;
            }
            if(data.iap != iap)
            {
                continue;
            }
            return string.Empty + i;
        }
        return string.Empty;
    }

    private void UpdateValues()
    {
        var storeItemData = DataSheet.StoreItems.GetStoreItemByIAP(iap);
        var productImagePath = GetProductImagePath();

        // On a missing row the earlier storeProductData is kept, so the purchase button would act
        // on whatever product was shown before.
        if (storeItemData == null)
        {
            Debug.LogErrorFormat("Unable to find iap identifier '{0}' , unable to show IAP store popup!", iap);
            return;
        }

        storeProductData = new StoreProductData(storeItemData, productImagePath);

        var icon = storeIcons.GetIconSpriteByImagePath(storeProductData.productImagePath);
        if (icon != null)
        {
            mainImage.sprite = icon;
        }

        // A non-empty key makes ShowRoutine play the limited-offer effect and Update run the
        // countdown for it.
        currentPackLimitedOfferKey = storeItemData.limitedOfferKey;

        if (titleText != null)
        {
            titleText.text = storeProductData.title;
        }

        UpdatePricing(storeItemData);

        if (objectAlsoRemovesAds != null)
        {
            // The "also removes ads" badge shows only until the player has bought any IAP.
            objectAlsoRemovesAds.SetActive(!PlayerData.purchasedAnyIAP);
        }
    }

    /// <summary>
    /// The sale layout is used only when the row has both a limited-offer key and iap and that key
    /// is on cooldown. The limited-offer product then supplies the price and the normal iap the
    /// struck-out price. Otherwise the original id is empty and the normal button is shown.
    /// </summary>
    private void UpdatePricing(DataStoreItem storeItemData)
    {
        var discountedIap = (string)storeItemData.iap;
        var originalIap = string.Empty;
        if (!string.IsNullOrEmpty(storeItemData.limitedOfferKey) &&
           !string.IsNullOrEmpty(storeItemData.limitedOfferIap) &&
           PlayerData.CooldownTimes.IsOnCooldown(storeItemData.limitedOfferKey))
        {
            discountedIap = storeItemData.limitedOfferIap;
            originalIap = storeItemData.iap;
        }

        var discountProduct = UnityIAP.GetProductByIAPId(discountedIap);
        var originalProduct = UnityIAP.GetProductByIAPId(originalIap);

        var pricingString = string.Empty;
        var originalPricingString = string.Empty;

        decimal discountedPriceValue = -1, originalPriceValue = -1;

        if(discountProduct != null)
        {
            discountedPriceValue = discountProduct.metadata.localizedPrice;
            pricingString = discountProduct.metadata.localizedPriceString;
        }
        else
        {
            // When the product is not loaded, the button shows the localized buy text instead of a
            // price.
            pricingString = Singleton<TSLocalization>.Instance.GetTranslation("common_buy_btn");
        }

        if (originalProduct != null)
        {
            originalPriceValue = originalProduct.metadata.localizedPrice;
            originalPricingString = originalProduct.metadata.localizedPriceString;
        }
        else
        {
            originalPricingString = null;
        }

        // An original product with an empty localized price also counts as having no original
        // price.
        var hasOriginalPrice = !string.IsNullOrEmpty(originalPricingString);

        if (discountObject != null)
        {
            discountObject.SetActive(hasOriginalPrice);
        }

        if (purchaseButtonNormal != null && purchaseButtonNormal.gameObject != null)
        {
            purchaseButtonNormal.gameObject.SetActive(!hasOriginalPrice);
        }
        if (purchaseButtonSale != null && purchaseButtonSale.gameObject != null)
        {
            purchaseButtonSale.gameObject.SetActive(hasOriginalPrice);
        }

        if (purchaseButtonNormal != null)
        {
            // Both buttons receive the same texts; which one is visible was chosen above.
            purchaseButtonNormal.SetTexts(pricingString, originalPricingString);
        }
        if (purchaseButtonSale != null)
        {
            purchaseButtonSale.SetTexts(pricingString, originalPricingString);
        }
    }

    /// <summary>
    /// Unscaled time keeps the countdown running while the game's time scale is zero; the text
    /// refreshes every 0.2 seconds, not every frame.
    /// </summary>
    private void Update()
    {
        if(isShowingLimitedOffer)
        {
            if(updateTicketRefreshCooldown > 0f)
            {
                updateTicketRefreshCooldown -= Time.unscaledDeltaTime;
                return;
            }
            textLimitedOfferTimeValue.text = GetPackOfferTimeLeft();
            updateTicketRefreshCooldown = 0.2f;
        }
    }

    /// <summary>
    /// Hide is called but the text is still returned. Below 3600 seconds the time is shown as
    /// minutes and seconds, so 3599 gives MM:SS while 3600 switches to HH:MM:SS.
    /// </summary>
    private string GetPackOfferTimeLeft()
    {
        int timeLeft = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(currentPackLimitedOfferKey);
        if(disableWhenTimerIsOver && timeLeft < 1)
        {
            Hide();
        }

        if(timeLeft < 3600)
        {
            return TimeToStringUtil.SecondsToStringMMSS(timeLeft);
        }
        return TimeToStringUtil.SecondsToStringHHMMSS(timeLeft);
    }

    /// <summary>
    /// On the first show it waits one frame before marking itself shown and playing the in-effects.
    /// A second call while already showing only re-syncs the limited-offer effects with the current
    /// key.
    /// </summary>
    private IEnumerator ShowRoutine()
    {
        if(!IsShowing)
        {
            yield return null;

            IsShowing = true;

            for(int i = 0; i < inEffects.Count; i++)
            {
                inEffects[i].Play(true);
            }
        }

        bool shouldShowLimitedOffer = !string.IsNullOrEmpty(currentPackLimitedOfferKey);
        if (shouldShowLimitedOffer && !isShowingLimitedOffer)
        {
            if (limitedOfferInEffect != null)
            {
                limitedOfferInEffect.Play(true);
            }
            isShowingLimitedOffer = true;
        }
        else if(!shouldShowLimitedOffer && isShowingLimitedOffer)
        {
            if (limitedOfferOutEffect != null)
            {
                limitedOfferOutEffect.Play(true);
            }
            isShowingLimitedOffer = false;
        }
    }

    /// <summary>
    /// Only plays the out-effects; the object stays active until DisableGameObject is called.
    /// </summary>
    public void Hide()
    {
        if(IsShowing)
        {
            IsShowing = false;

            for (int i = 0; i < outEffects.Count; i++)
            {
                outEffects[i].Play(true);
            }

            if (isShowingLimitedOffer && limitedOfferOutEffect != null)
            {
                limitedOfferOutEffect.Play(true);
            }
        }
        isShowingLimitedOffer = false;
    }

    public void DisableGameObject()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// onClose runs whether or not the popup hides itself.
    /// </summary>
    public void OnCloseRequest()
    {
        if(closeOnButtonClicked)
        {
            Hide();
        }

        if(onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// The limited-offer swap is re-checked at click time, so an offer whose cooldown ended after
    /// the popup opened buys the normal product. The swap stays in the iap field afterwards.
    /// </summary>
    public void OnPurchaseButtonClick()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (UnityIAP.IsPurchasing)
        {
            Debug.LogError("Already purchasing!");
            return;
        }

        if(storeProductData == null)
        {
            Debug.LogError("No store product data has been set, View is not correctly intialized!");
            return;
        }

        if (!string.IsNullOrEmpty(storeProductData.limitedOfferKey) &&
            !string.IsNullOrEmpty(storeProductData.limitedOfferIap) &&
            PlayerData.CooldownTimes.IsOnCooldown(storeProductData.limitedOfferKey))
        {
            iap = storeProductData.limitedOfferIap;
        }

        // An empty id is handled as a store that is not ready: the store is re-initialized and the
        // no-internet popup is shown.
        if (string.IsNullOrEmpty(iap))
        {
            Singleton<UnityIAP>.Instance.ReInitialize();
            PopupUtil.Show("error_nointernet");
            return;
        }

        // IsPurchasing is set before the request and cleared in OnIAPPurchaseCallback, which
        // blocks double clicks in the meantime.
        UnityIAP.IsPurchasing = true;
        if (UnityIAP.CanMakePayments)
        {
            objectPurchasingOverlay.SetActive(true);
            UnityIAP.Purchase(iap, (string msg) =>
            {
                OnIAPPurchaseCallback(msg);
            });
        }
        else
        {
            OnIAPPurchaseCallback(PurchaseFailureReason.PurchasingUnavailable.ToString());
        }
    }

    /// <summary>
    /// Success is decided by whether msg parses as an integer, so "0" from a pack purchase also
    /// counts. A null message or an error code goes to the error popup.
    /// </summary>
    private void OnIAPPurchaseCallback(string msg)
    {
        objectPurchasingOverlay.SetActive(false);
        UnityIAP.IsPurchasing = false;

        int diamondAmount = 0;
        if(int.TryParse(msg, out diamondAmount))
        {
            var reward = new DataReward()
            {
                diamondAmount = diamondAmount
            };
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, reward, "Limited time offer ( 1 Hour promotion )");

            if(buyOnlyOncePerGameversion)
            {
                // originalIap is stored rather than iap, so the same id checked in
                // ShowPurchaseButton blocks a re-show even when the discounted product was bought.
                PlayerData.lastBoughtOffersPerGameVersion.Add(originalIap);
                if(!string.IsNullOrEmpty(currentPackLimitedOfferKey))
                {
                    PlayerData.CooldownTimes.SetCooldown(currentPackLimitedOfferKey, System.DateTime.MinValue);
                }

                Singleton<GameController>.Instance.SavePlayerData(true);
            }

            if (closeOnButtonClicked)
            {
                Hide();
            }
        }
        else
        {
            Debug.LogError("OnPurchaseCallback: " + msg);
            UnityIAP.ShowErrorPopupForMessage(msg);
        }
    }
}

/*
 * Popup that tops up a missing currency in one of two modes chosen by Show. In gold mode it works
 * out how much gold the player lacks and the diamonds needed to buy it, then spends those diamonds
 * and grants the gold through the reward manager. In diamond mode a coroutine waits for the data
 * sheet and player data, picks a diamond store pack that covers the cost and waits for in-app
 * purchasing to initialise. It then applies store pricing so the player can buy the pack with real
 * money. The purchase callback grants the parsed diamond amount and hides the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FENRIREX;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPInstantBuyCurrencyPopupView : MonoBehaviour
{
    [SerializeField]
    private List<TSEffectsGroup> inEffects;

    [SerializeField]
    private List<TSEffectsGroup> outEffects;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text descriptionText;

    [Header("Buy diamonds with real money objects.")]
    [SerializeField]
    private GameObject containerBuyWithMoney;

    [SerializeField]
    private IAPPackView.PurchaseButton buttonBuyWithMoney;

    [SerializeField]
    private IAPPackView.PurchaseButton buttonBuyWithDiscount;

    [SerializeField]
    private Text diamondAmountSubText;

    [Header("Buy gold with diamond objects.")]
    [SerializeField]
    private GameObject containerBuyWithDiamonds;

    [SerializeField]
    private Text goldAmountSubText;

    [SerializeField]
    private Text diamondAmountInButtonText;

    [Header("Misc.")]
    [SerializeField]
    private GameObject objectPurchasingOverlay;

    [SerializeField]
    private GameObject objectAlsoRemovesAds;

    [SerializeField]
    private Image mainImage;

    [SerializeField]
    private Sprite goldSprite;

    [SerializeField]
    private StoreIcons storeIcons;

    private StoreProductData diamondProduct;

    /// <summary>
    /// Called with the diamond price of the gold when the player taps the gold button without
    /// enough diamonds; may be null.
    /// </summary>
    private Action<int> onNotEnoughDiamonds;

    /// <summary>
    /// Set only in gold mode, by LoadDiamondCostToPurchaseMoney.
    /// </summary>
    private int amountOfDiamondsToBuyGold;

    private int amountOfGoldToBuy;

    private bool isBuyingGold;

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    public bool IsShowing { get; private set; }

    /// <summary>
    /// costOfProduct is a gold cost in gold mode and a diamond cost otherwise. The object is
    /// activated first because Unity cannot start coroutines on an inactive GameObject.
    /// </summary>
    public void Show(int costOfProduct, bool isBuyingGold = false, Action<int> onNotEnoughDiamonds = null)
    {
        this.isBuyingGold = isBuyingGold;
        this.onNotEnoughDiamonds = onNotEnoughDiamonds;
        base.gameObject.SetActive(true);
        if (isBuyingGold)
        {
            this.LoadDiamondCostToPurchaseMoney(costOfProduct);
        }
        else
        {
            base.StartCoroutine(this.LoadDiamondProductForCost(costOfProduct));
        }
        base.StartCoroutine(this.ShowRoutine());
    }

    public void Hide()
    {
        if (this.IsShowing)
        {
            this.IsShowing = false;
            for (int i = 0; i < this.outEffects.Count; i++)
            {
                this.outEffects[i].Play(true);
            }
        }
    }

    public void DisableGameObject()
    {
        this.IsShowing = false;
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits one frame before marking the popup as showing. A Show call while the popup is already
    /// showing skips the in effects.
    /// </summary>
    private IEnumerator ShowRoutine()
    {
        if (!this.IsShowing)
        {
            yield return null;
            this.IsShowing = true;
            for (int i = 0; i < this.inEffects.Count; i++)
            {
                this.inEffects[i].Play(true);
            }
        }
        yield break;
    }

    private void LoadDiamondCostToPurchaseMoney(int goldCostOfProduct)
    {
        // The gold to buy is the cost minus the gold held. For a cost of 750 with 320 gold held,
        // 430 gold is bought for ceil(4.3) = 5 diamonds, at one diamond per 100 gold rounded up.
        this.amountOfGoldToBuy = goldCostOfProduct - (int)this.PlayerData.Currencies.currencyData.goldAmount;
        float diamondsForGold = this.amountOfGoldToBuy / 100f;
        this.amountOfDiamondsToBuyGold = Mathf.CeilToInt(diamondsForGold);
        // Passes null because the gold branch of UpdateTextAndImages does not read the product.
        this.UpdateTextAndImages(null);
    }

    /// <summary>
    /// Scans the store items in order for the first diamonds item whose value covers the cost, and
    /// returns null if there is none. A match at index 0 is swapped for the item at index 1 when
    /// that item is also in the diamonds category; any other match is used as found. With diamond
    /// packs worth 20 and 50 at indices 0 and 1 and a cost of 15, index 1 is chosen. The index
    /// becomes the image path, which GetIconSprite parses back into a sprite index. The result is
    /// also stored in diamondProduct.
    /// </summary>
    private StoreProductData GetNearestDiamondPack(int diamondCostOfProduct)
    {
        List<DataStoreItem> data = this.DataSheet.StoreItems.data;
        for (int i = 0; i < data.Count; i++)
        {
            DataStoreItem dataStoreItem = data[i];
            if (dataStoreItem.category != (ObscuredString)"diamonds")
            {
                continue;
            }
            if ((int)dataStoreItem.value < diamondCostOfProduct)
            {
                continue;
            }
            string productImagePath = string.Empty + i;
            int packIndex = i;
            if (i == 0)
            {
                packIndex = 1;
            }
            if (packIndex < data.Count)
            {
                DataStoreItem packItem = data[packIndex];
                if (packItem != null && packItem.category == (ObscuredString)"diamonds")
                {
                    productImagePath = string.Empty + packIndex;
                    this.diamondProduct = new StoreProductData(data[packIndex], productImagePath, false);
                    return this.diamondProduct;
                }
            }
            this.diamondProduct = new StoreProductData(dataStoreItem, productImagePath, false);
            return this.diamondProduct;
        }
        return null;
    }

    private IEnumerator LoadDiamondProductForCost(int diamondCostOfProduct)
    {
        // Waits until the game's data sheet and player data exist before reading either.
        while (this.DataSheet == null || this.PlayerData == null)
        {
            yield return null;
        }
        this.diamondProduct = this.GetNearestDiamondPack(diamondCostOfProduct);
        if (this.diamondProduct == null)
        {
            Debug.LogError("No diamond product found to purchase!");
            this.Hide();
        }
        else
        {
            // The first UpdateTextAndImages call shows this localized buy label as the price on
            // the button.
            this.diamondProduct.moneyCost = Singleton<TSLocalization>.Instance.GetTranslation("common_buy_btn", false);
            // A pack with no IAP id reinitialises the store and shows a no-internet popup, and the
            // popup texts are not filled.
            if (this.diamondProduct.iap == (ObscuredString)null)
            {
                Singleton<UnityIAP>.Instance.ReInitialize();
                PopupUtil.Show("error_nointernet", true, null);
            }
            else
            {
                this.UpdateTextAndImages(this.diamondProduct);
                while (!UnityIAP.IsInitialized)
                {
                    yield return null;
                }
                List<UnityEngine.Purchasing.Product> products = UnityIAP.GetStoreProducts(false);
                if (UnityIAP.IsInitialized && products.Count > 0)
                {
                    UnityEngine.Purchasing.Product product = null;
                    UnityEngine.Purchasing.Product product2 = null;
                    // product collects the store product for the limited offer, and product2 the
                    // one for the regular IAP id.
                    for (int i = 0; i < products.Count; i++)
                    {
                        if ((ObscuredString)products[i].definition.id == this.diamondProduct.limitedOfferIap)
                        {
                            product = products[i];
                        }
                        if ((ObscuredString)products[i].definition.id == this.diamondProduct.iap)
                        {
                            product2 = products[i];
                        }
                    }
                    // An offer that has a key is dropped unless the player data reports that key
                    // as on cooldown, so the offer product is passed only while its cooldown runs.
                    if (!string.IsNullOrEmpty(this.diamondProduct.limitedOfferKey) && !this.PlayerData.CooldownTimes.IsOnCooldown(this.diamondProduct.limitedOfferKey))
                    {
                        product = null;
                    }
                    // Without the regular store product, no IAP data is applied and the pack keeps
                    // its earlier values.
                    if (product2 != null)
                    {
                        this.diamondProduct.ApplyIAPData(product2, product);
                    }
                }
                else
                {
                    this.diamondProduct.ApplyIAPData(null, null);
                }
                // Refreshes again so the texts show any store data just applied.
                this.UpdateTextAndImages(this.diamondProduct);
            }
        }
    }

    /// <summary>
    /// Switches between the two containers using isBuyingGold. The diamond branch reads
    /// diamondProduct, so in that mode it must not be null.
    /// </summary>
    private void UpdateTextAndImages(StoreProductData diamondProduct = null)
    {
        this.containerBuyWithMoney.SetActive(!this.isBuyingGold);
        this.containerBuyWithDiamonds.SetActive(this.isBuyingGold);
        if (this.isBuyingGold)
        {
            this.titleText.text = Singleton<TSLocalization>.Instance.GetTranslation("goldpopup_title", false);
            this.descriptionText.text = Singleton<TSLocalization>.Instance.GetTranslation("goldpopup_message", false);
            this.mainImage.sprite = this.goldSprite;
            this.diamondAmountInButtonText.text = this.amountOfDiamondsToBuyGold.ToString();
            this.goldAmountSubText.text = this.amountOfGoldToBuy.ToString();
        }
        else
        {
            // A non-empty old money cost marks a discount: the discount button shows both prices,
            // and otherwise the plain button shows only the current one.
            bool flag = !string.IsNullOrEmpty(diamondProduct.oldMoneyCost);
            this.buttonBuyWithDiscount.gameObject.SetActive(flag);
            this.buttonBuyWithMoney.gameObject.SetActive(!flag);
            this.titleText.text = Singleton<TSLocalization>.Instance.GetTranslation("diamondpopup_title", false);
            this.descriptionText.text = Singleton<TSLocalization>.Instance.GetTranslation("diamondpopup_message", false);
            this.mainImage.sprite = this.GetIconSprite(diamondProduct.productImagePath);
            if (flag)
            {
                this.buttonBuyWithDiscount.SetTexts(diamondProduct.moneyCost, diamondProduct.oldMoneyCost);
            }
            else
            {
                this.buttonBuyWithMoney.SetTexts(diamondProduct.moneyCost, string.Empty);
            }
            this.diamondAmountSubText.text = diamondProduct.title;
            // The also-removes-ads marker shows only while the player has made no IAP purchase and
            // the pack has an IAP id.
            bool flag2 = !this.PlayerData.purchasedAnyIAP && !string.IsNullOrEmpty(diamondProduct.iap);
            if (this.objectAlsoRemovesAds != null)
            {
                this.objectAlsoRemovesAds.SetActive(flag2);
            }
        }
    }

    /// <summary>
    /// Parses the product image path as an index into the store icons. A non-numeric path, or an
    /// index past the last sprite, gives null.
    /// </summary>
    private Sprite GetIconSprite(ObscuredString productImagePath)
    {
        string s = productImagePath;
        int spriteIndex = 0;
        if (!int.TryParse(s, out spriteIndex))
        {
            return null;
        }
        if (spriteIndex > this.storeIcons.Sprites.Length - 1)
        {
            return null;
        }
        return this.storeIcons.Sprites[spriteIndex];
    }

    private void ShowPurchaseOverlay()
    {
        if (this.objectPurchasingOverlay != null)
        {
            this.objectPurchasingOverlay.gameObject.SetActive(true);
        }
    }

    private void HidePurchaseOverlay()
    {
        if (this.objectPurchasingOverlay != null)
        {
            this.objectPurchasingOverlay.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseGoldButtonClick()
    {
        // Without enough diamonds, the popup is disabled at once instead of hidden with effects,
        // and the callback receives the diamond price of the gold.
        if (!this.PlayerData.Currencies.HasEnoughDiamondsForValue(this.amountOfDiamondsToBuyGold))
        {
            this.DisableGameObject();
            if (this.onNotEnoughDiamonds != null)
            {
                this.onNotEnoughDiamonds(this.amountOfDiamondsToBuyGold);
            }
        }
        else
        {
            // Diamonds are spent by adding a negative amount, and only after that is the gold
            // granted.
            this.PlayerData.Currencies.AddDiamonds(-this.amountOfDiamondsToBuyGold, SpilWalletUtil.Reason_ItemBought, "Add Currency Via Popup", true, false);
            DataReward o = new DataReward
            {
                goldAmount = this.amountOfGoldToBuy
            };
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Shop, o, "Add Currency Via Popup", string.Empty, null, 0);
            this.Hide();
        }
    }

    public void OnPurchaseDiamondsButtonClick()
    {
        // UnityIAP.IsPurchasing is a shared flag that blocks a second purchase until
        // OnIAPPurchaseCallback clears it.
        if (UnityIAP.IsPurchasing)
        {
            Debug.LogError("Already purchasing!");
        }
        else if (this.diamondProduct == null)
        {
            Debug.LogError("No diamond product found to purchase!");
        }
        else if (this.diamondProduct.iap == (ObscuredString)null)
        {
            Singleton<UnityIAP>.Instance.ReInitialize();
            PopupUtil.Show("error_nointernet", true, null);
        }
        else
        {
            // The flag is set before the payment check, so the unavailable path still goes through
            // the callback that resets it.
            UnityIAP.IsPurchasing = true;
            if (UnityIAP.CanMakePayments)
            {
                this.ShowPurchaseOverlay();
                UnityIAP.Purchase(this.diamondProduct.iap, delegate(string msg)
                {
                    this.OnIAPPurchaseCallback(msg);
                });
            }
            else
            {
                this.OnIAPPurchaseCallback(PurchaseFailureReason.PurchasingUnavailable.ToString());
            }
        }
    }

    private void OnIAPPurchaseCallback(string msg)
    {
        UnityIAP.IsPurchasing = false;
        this.HidePurchaseOverlay();
        int num = 0;
        // A message that parses as an integer is the purchased diamond amount and is granted as an
        // IAP reward. Any other message is logged and shown in an error popup.
        if (int.TryParse(msg, out num))
        {
            DataReward o = new DataReward
            {
                diamondAmount = num
            };
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, o, "Add Currency Via Popup", string.Empty, null, 0);
        }
        else
        {
            Debug.LogError("OnPurchaseCallback: " + msg);
            UnityIAP.ShowErrorPopupForMessage(msg);
        }
        // The popup hides after both success and failure.
        this.Hide();
    }
}

/*
 * Shows one store pack from the data sheet, chosen by id: its sprite, localized texts, price
 * buttons and a limited-offer countdown. It also runs the purchase. ShowPurchaseButton or
 * ShowPreviewButton stores the pack id and callbacks, UpdateValues fills the view, and ShowRoutine
 * plays the entry effects a frame later and switches the limited-offer effects. While a limited
 * offer is shown, Update refreshes the countdown. OnPurchaseButtonClick buys through UnityIAP, and
 * OnIAPPurchaseCallback grants the pack's rewards and resets the offer cooldown. The shared
 * UnityIAP.IsPurchasing flag blocks a second purchase while one is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using FENRIREX;
using Opencoding.Console;

public class IAPPackView : MonoBehaviour {
  private PlayerData PlayerData => GameController.PlayerData;
  private ParsedDataSheet DataSheet => GameController.DataSheet;
  /// <summary>
  /// Set by ShowRoutine one frame after showing starts, and cleared by Hide or DisableGameObject;
  /// it decides whether in and out effects are played.
  /// </summary>
  public bool IsShowing { get; private set; }

  [Header("Settings")]
  [SerializeField]
  private bool disableWhenTimerIsOver = false;
  [SerializeField]
  private bool useThumbnailImages = false;

  [Header("Effects")]
  [SerializeField]
  private List<TSEffectsGroup> inEffects;
  [SerializeField]
  private List<TSEffectsGroup> outEffects;

  [Header("Internal objects")]
  [SerializeField]
  private Image imagePack;
  [SerializeField]
  private Text textPackTitle;
  [SerializeField]
  private GameObject objectDiscount;
  [SerializeField]
  private Text textDiscountAmount;
  [SerializeField]
  private PurchaseButton purchaseButtonNormal;
  [SerializeField]
  private PurchaseButton purchaseButtonSale;
  [SerializeField]
  private GameObject buttonPreview;
  [SerializeField]
  private GameObject objectPurchasingOverlay;
  [SerializeField]
  private PackIcons packIcons;
  [SerializeField]
  private GameObject imageAmountBanner;
  [SerializeField]
  private Text textAmountBannerValue;
  [SerializeField]
  private TSEffectsGroup limitedOfferInEffect;
  [SerializeField]
  private TSEffectsGroup limitedOfferOutEffect;
  [SerializeField]
  private Text textLimitedOfferTimeValue;
  [SerializeField]
  private GameObject objectHighlightEffectsContainer;
  [SerializeField]
  private GameObject objectRibbonContainer;
  [SerializeField]
  private Text textRibbon;
  [SerializeField]
  private GameObject objectFlavorText;
  [SerializeField]
  private Text textPackFlavorPartOne;
  [SerializeField]
  private GameObject objectAlsoRemovesAds;

  /// <summary>
  /// Pack id used both for the pack icons and for IAPPacks.GetById, so the sprite and the data
  /// always come from the same id.
  /// </summary>
  private int cellpackIndex;
  private Action onPurchaseCallback;
  private string currentPackLimitedOfferKey;
  private bool isShowingLimitedOffer;
  private bool shouldShowPreviewButton;
  private bool closeOnButtonClicked;
  /// <summary>
  /// Seconds left before Update next rebuilds the countdown text; it is reset to 0.2 after each
  /// change.
  /// </summary>
  private float updateTicketRefreshCooldown;
  /// <summary>
  /// Last countdown text written, so an unchanged string is not written again.
  /// </summary>
  private string lastTimeStringSet = string.Empty;

  private Action<DataIAPPack> onClickedPreview;
  private Action onClose;

  public event Action OnPackViewCloseRequest;

  /// <summary>
  /// Either text may be left unassigned in the inspector; SetTexts skips a null one.
  /// </summary>
  [Serializable]
  public class PurchaseButton {
    public GameObject gameObject;
    public Text currentPrice;
    public Text oldPrice;

    public void SetTexts (string currentPriceText, string oldPriceText) {
      if (currentPrice != null) {
        currentPrice.text = currentPriceText;
      }
      if (oldPrice != null) {
        oldPrice.text = oldPriceText;
      }
    }
  }

  /// <summary>
  /// Purchase mode: clears the preview flag before UpdateValues, because UpdatePricing reads it to
  /// choose which buttons to show.
  /// </summary>
  public void ShowPurchaseButton (int cellpackIndex, bool isPopup = false, bool closeOnButtonClicked = true, Action onPurchaseCallback = null, Action onClose = null) {
    shouldShowPreviewButton = false;
    this.cellpackIndex = cellpackIndex;
    this.onPurchaseCallback = onPurchaseCallback;
    this.closeOnButtonClicked = closeOnButtonClicked;
    this.onClose = onClose;
    UpdateValues();
    // The object must be active before StartCoroutine, since Unity cannot start a coroutine on an
    // inactive GameObject.
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }
    StartCoroutine(ShowRoutine());
  }

  /// <summary>
  /// Purchase mode that hides the view on click or after a successful purchase, with no close
  /// callback.
  /// </summary>
  public void Show (int cellpackIndex, Action onPurchaseCallback) {
    ShowPurchaseButton(cellpackIndex, false, true, onPurchaseCallback, null);
  }

  /// <summary>
  /// Preview mode: the flag is set before UpdateValues so only the preview button appears;
  /// onPurchaseCallback and closeOnButtonClicked keep whatever values were stored earlier.
  /// </summary>
  public void ShowPreviewButton (int cellpackIndex, Action<DataIAPPack> onClickedPreview, Action onClose) {
    shouldShowPreviewButton = true;
    this.cellpackIndex = cellpackIndex;
    this.onClickedPreview = onClickedPreview;
    this.onClose = onClose;
    UpdateValues();
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }
    StartCoroutine(ShowRoutine());
  }

  private void UpdateValues () {
    // Sprites
    Sprite sprite = useThumbnailImages ? packIcons.GetSpriteThumbByPackId(cellpackIndex) : packIcons.GetSpriteBannerByPackId(cellpackIndex);
    if (sprite != null) {
      imagePack.sprite = sprite;
    }
    // Data
    DataIAPPack pack = DataSheet.IAPPacks.GetById(cellpackIndex);
    // Kept for ShowRoutine, the countdown in Update and the purchase callback, which all read the
    // offer key without reloading the pack.
    currentPackLimitedOfferKey = pack.limitedOfferKey;
    // Title
    if (textPackTitle != null) {
      textPackTitle.text = Singleton<TSLocalization>.Instance.GetTranslation(pack.titleKey);
    }
    // Discount text
    if (objectDiscount != null) {
      // In purchase mode UpdatePricing overrides this choice right after, based on whether an old
      // price exists.
      objectDiscount.SetActive(!string.IsNullOrEmpty(pack.discountText));
    }
    if (textDiscountAmount != null && !string.IsNullOrEmpty(pack.discountText)) {
      textDiscountAmount.text = Singleton<TSLocalization>.Instance.GetTranslation(pack.discountText);
    }
    // Pricing
    UpdatePricing(pack);
    // Banner
    if (imageAmountBanner != null) {
      imageAmountBanner.SetActive(pack.shouldShowBanner);
    }
    if (textAmountBannerValue != null) {
      // Example: bannerAmountValue 3 shows "3×".
      textAmountBannerValue.text = pack.bannerAmountValue + "×";
    }
    // Highlight
    bool isOnCooldown = string.IsNullOrEmpty(pack.limitedOfferKey) || PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey);
    if (objectHighlightEffectsContainer != null) {
      objectHighlightEffectsContainer.SetActive(pack.highlightCell && isOnCooldown);
    }
    // Ribbon
    if (objectRibbonContainer != null) {
      objectRibbonContainer.SetActive(!string.IsNullOrEmpty(pack.ribbonTextKey));
    }
    if (textRibbon != null && !string.IsNullOrEmpty(pack.ribbonTextKey)) {
      textRibbon.text = Singleton<TSLocalization>.Instance.GetTranslation(pack.ribbonTextKey);
    }
    // Flavor text
    if (objectFlavorText != null) {
      objectFlavorText.SetActive(!string.IsNullOrEmpty(pack.flavorTextKey));
    }
    if (textPackFlavorPartOne != null) {
      if (!string.IsNullOrEmpty(pack.flavorTextKey)) {
        string translation = Singleton<TSLocalization>.Instance.GetTranslation(pack.flavorTextKey);
        if (translation != null) {
          // Turns a literal backslash-n in the translation into a real line break.
          textPackFlavorPartOne.text = translation.Replace("\\n", "\n");
        } else {
          textPackFlavorPartOne.text = string.Empty;
        }
      } else {
        textPackFlavorPartOne.text = string.Empty;
      }
    }
    // Remove ads
    if (objectAlsoRemovesAds != null) {
      objectAlsoRemovesAds.SetActive(!PlayerData.purchasedAnyIAP);
    }
  }

  private void UpdatePricing (DataIAPPack pack) {
    string iapId = pack.iap;
    string oldIapId = pack.iapOldPrice;
    // While the offer key is on cooldown, the offer product is sold and the regular product's
    // price is shown as the old price.
    if (!string.IsNullOrEmpty(pack.limitedOfferKey) && !string.IsNullOrEmpty(pack.limitedOfferIap) && PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey)) {
      iapId = pack.limitedOfferIap;
      oldIapId = pack.iap;
    }
    Product iapProductData = UnityIAP.GetProductByIAPId(iapId);
    Product oldIapProductData = UnityIAP.GetProductByIAPId(oldIapId);
    string price = string.Empty;
    string oldPrice = string.Empty;
    decimal priceDecimal = new decimal(-1);
    decimal oldPriceDecimal = new decimal(-1);
    if (iapProductData != null) {
      price = iapProductData.metadata.localizedPriceString;
      priceDecimal = iapProductData.metadata.localizedPrice;
    } else {
      // Without store data for the product, the button shows the localized buy label instead of a
      // price.
      price = Singleton<TSLocalization>.Instance.GetTranslation("common_buy_btn");
    }
    if (oldIapProductData != null) {
      oldPrice = oldIapProductData.metadata.localizedPriceString;
      oldPriceDecimal = oldIapProductData.metadata.localizedPrice;
    } else {
      // A null old price makes hasOldPrice false, which selects the normal button.
      oldPrice = null;
    }
    bool hasOldPrice = !string.IsNullOrEmpty(oldPrice);
    // In preview mode the discount badge keeps the visibility set from discountText in
    // UpdateValues.
    if (!shouldShowPreviewButton && objectDiscount != null) {
      objectDiscount.SetActive(hasOldPrice);
    }
    if (buttonPreview != null) {
      buttonPreview.gameObject.SetActive(shouldShowPreviewButton);
    }
    // At most one of the three buttons is active: preview in preview mode, otherwise sale when an
    // old price exists, else normal.
    if (purchaseButtonNormal != null && purchaseButtonNormal.gameObject != null) {
      purchaseButtonNormal.gameObject.SetActive(!hasOldPrice && !shouldShowPreviewButton);
    }
    if (purchaseButtonSale != null && purchaseButtonSale.gameObject != null) {
      purchaseButtonSale.gameObject.SetActive(hasOldPrice && !shouldShowPreviewButton);
    }
    if (purchaseButtonNormal != null) {
      purchaseButtonNormal.SetTexts(price, oldPrice);
    }
    if (purchaseButtonSale != null) {
      purchaseButtonSale.SetTexts(price, oldPrice);
    }
  }

  private void Update () {
    if (textLimitedOfferTimeValue == null) {
      return;
    }
    // Only while a limited offer is shown and the countdown text is assigned.
    if (isShowingLimitedOffer) {
      // Refresh locked timeleft text.
      if (updateTicketRefreshCooldown > 0f) {
        // Unscaled time keeps the countdown running when the time scale is zero.
        updateTicketRefreshCooldown -= Time.unscaledDeltaTime;
      } else {
        var timeString = GetPackOfferTimeLeft();
        // Don't set text if it's the same as before.
        if (timeString == lastTimeStringSet) {
          return;
        } else {
          textLimitedOfferTimeValue.text = GetPackOfferTimeLeft();
          updateTicketRefreshCooldown = 0.2f;
          lastTimeStringSet = timeString;
        }
      }
    }
  }

  private string GetPackOfferTimeLeft () {
    int timeLeftInSeconds =  PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(currentPackLimitedOfferKey);
    // Hide clears isShowingLimitedOffer, which stops Update from calling this again.
    if (disableWhenTimerIsOver && timeLeftInSeconds < 1) {
      Hide();
    }
    // Under an hour uses MM:SS, otherwise HH:MM:SS; e.g. 3599 seconds gives MM:SS and 3600 gives
    // HH:MM:SS.
    return timeLeftInSeconds < 3600 ? TimeToStringUtil.SecondsToStringMMSS(timeLeftInSeconds) : TimeToStringUtil.SecondsToStringHHMMSS(timeLeftInSeconds);
  }

  /// <summary>
  /// The entry effects wait one frame and run only when not already showing; the limited-offer
  /// check runs on every call, so re-showing after the offer started or ended plays the matching in
  /// or out effect.
  /// </summary>
  private IEnumerator ShowRoutine () {
    if (!IsShowing) {
      yield return null;
      IsShowing = true;
      for (int i = 0; i < inEffects.Count; i++) {
        inEffects[i].Play(true);
      }
    }
    var shouldShowLimitedOffer = !string.IsNullOrEmpty(currentPackLimitedOfferKey) && PlayerData.CooldownTimes.IsOnCooldown(currentPackLimitedOfferKey);
    if (shouldShowLimitedOffer && !isShowingLimitedOffer) {
      if (limitedOfferInEffect != null) {
        limitedOfferInEffect.Play(true);
      }
      isShowingLimitedOffer = true;
    } else if (!shouldShowLimitedOffer && isShowingLimitedOffer) {
      if (limitedOfferOutEffect != null) {
        limitedOfferOutEffect.Play(true);
      }
      isShowingLimitedOffer = false;
    }
  }

  /// <summary>
  /// Plays the out effects only if showing, but always clears the offer flag so the countdown
  /// stops. The GameObject stays active; DisableGameObject deactivates it.
  /// </summary>
  public void Hide () {
    if (IsShowing) {
      IsShowing = false;
      for (int i = 0; i < outEffects.Count; i++) {
        outEffects[i].Play(true);
      }
      if (isShowingLimitedOffer && limitedOfferOutEffect != null) {
        limitedOfferOutEffect.Play(true);
      }
    }
    isShowingLimitedOffer = false;
  }

  public void DisableGameObject () {
    IsShowing = false;
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Hides only in close-on-click mode; the onClose callback and the OnPackViewCloseRequest event
  /// fire either way.
  /// </summary>
  public void OnCloseRequest () {
    if (closeOnButtonClicked) {
      Hide();
    }
    if (onClose != null) {
      onClose();
    }
    if (OnPackViewCloseRequest != null) {
      OnPackViewCloseRequest();
    }
  }

  public void OnPreviewPackButtonClick () {
    DataIAPPack pack = DataSheet.IAPPacks.GetById(cellpackIndex);
    // A pack without a product id is handled as the store not being ready: the store is
    // reinitialized and an error popup is shown.
    if (pack.iap == null) {
      UnityIAP.Instance.ReInitialize();
      PopupUtil.Show("error_nointernet", true);
    } else {
      if (onClickedPreview != null) {
        onClickedPreview(pack);
      }
    }
  }

  public void OnPurchaseButtonClick () {
    // Ignores clicks that arrive while the view is inactive.
    if (!gameObject.activeSelf) {
      return;
    }
    if (UnityIAP.IsPurchasing) {
      Debug.LogError("Already purchasing!");
      return;
    }
    DataIAPPack pack = DataSheet.IAPPacks.GetById(cellpackIndex);
    string purchaseIAP = pack.iap;
    // Same offer rule as UpdatePricing, so the product bought matches the price shown.
    if (!string.IsNullOrEmpty(pack.limitedOfferKey) && !string.IsNullOrEmpty(pack.limitedOfferIap) && PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey)) {
      purchaseIAP = pack.limitedOfferIap;
    }
    if (string.IsNullOrEmpty(purchaseIAP)) {
      UnityIAP.Instance.ReInitialize();
      PopupUtil.Show("error_nointernet", true);
      return;
    }
    // Cleared again in OnIAPPurchaseCallback, including the immediate failure path below.
    UnityIAP.IsPurchasing = true;
    // The pack id and product id are captured in the lambda, so the callback rewards the pack that
    // was clicked.
    int packId = pack.id;
    if (UnityIAP.CanMakePayments) {
      objectPurchasingOverlay.SetActive(true);
      UnityIAP.Purchase(purchaseIAP, (string msg) => OnIAPPurchaseCallback(msg, packId, purchaseIAP));
    } else {
      // The failure reason's name is not numeric, so the callback takes its error branch.
      OnIAPPurchaseCallback(PurchaseFailureReason.PurchasingUnavailable.ToString(), packId, purchaseIAP);
    }
  }

  private void OnIAPPurchaseCallback (string msg, int packId, string iap) {
    objectPurchasingOverlay.SetActive(false);
    UnityIAP.IsPurchasing = false;
    // If contains only numbers, it's a success.
    int result;
    if (int.TryParse(msg, out result)) {
      // Success grants the pack's reward string through RewardManager as an IAP reward from the
      // store.
      string rewardString = DataIAPPackModel.GetPackRewardString(packId);
      DataReward reward = new DataReward { otherPrizes = rewardString };
      SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, reward, "Store", string.Empty);
      if (!string.IsNullOrEmpty(currentPackLimitedOfferKey)) {
        // Sets the offer's cooldown to DateTime.MinValue; the offer checks read this cooldown
        // state through IsOnCooldown.
        PlayerData.CooldownTimes.SetCooldown(currentPackLimitedOfferKey, DateTime.MinValue);
      }
      if (closeOnButtonClicked) {
        Hide();
      }
      if (onPurchaseCallback != null) {
        onPurchaseCallback();
      }
    } else {
      Debug.LogError("OnPurchaseCallback: " + msg);
      UnityIAP.ShowErrorPopupForMessage(msg);
    }
  }
}

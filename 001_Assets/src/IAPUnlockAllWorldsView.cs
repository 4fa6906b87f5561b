using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;

public partial class IAPUnlockAllWorldsView : TSViewController {
  [SerializeField]
  private Text moneyAmountInButtonText;
  [Header("Misc.")]
  [SerializeField]
  private GameObject objectPurchasingOverlay;
  [SerializeField]
  private GameObject objectAlsoRemovesAds;

  private PlayerData PlayerData => GameController.PlayerData;
  private ParsedDataSheet DataSheet => GameController.DataSheet;
  public bool IsShowing { get; private set; }

  private bool inputBlocked = false;
  private StoreProductData unlockAllWorldsProduct;

  void Start () {
    if (unlockAllWorldsProduct == null) {
      StartCoroutine(LoadIAPProduct());
    }
  }

  public void DisableGameObject () {
    IsShowing = false;
    gameObject.SetActive(false);
  }

  private void UpdateText (StoreProductData unlockAllWorldsProduct = null) {
    moneyAmountInButtonText.text = unlockAllWorldsProduct.moneyCost;
    bool showAlsoRemoveAds = !PlayerData.purchasedAnyIAP && !string.IsNullOrEmpty(unlockAllWorldsProduct.iap);
    if (objectAlsoRemovesAds != null) {
      objectAlsoRemovesAds.SetActive(showAlsoRemoveAds);
    }
  }

  private void ShowPurchaseOverlay () {
    if (objectPurchasingOverlay != null) {
      objectPurchasingOverlay.gameObject.SetActive(true);
    }
  }

  private void HidePurchaseOverlay () {
    if (objectPurchasingOverlay != null) {
      objectPurchasingOverlay.gameObject.SetActive(false);
    }
  }

  private void OnIAPPurchaseCallback (string msg) {
    StartCoroutine(PurchaseRoutine(msg));
  }

  private IEnumerator PurchaseRoutine(string msg) {
    UnityIAP.IsPurchasing = false;
    HidePurchaseOverlay();
    // If contains only numbers, it's a success.
    int diamondAmount;
    if (int.TryParse(msg, out diamondAmount)) {
      SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, new DataReward {
        otherPrizes = unlockAllWorldsProduct.iap
      }, "Unlock All Worlds Popup", string.Empty);
    } else {
      Debug.LogError("OnPurchaseCallback: " + msg);
      UnityIAP.ShowErrorPopupForMessage(msg);
      Back();
      yield break;
    }
    // Wait for reward screen to hide. The actual logic of buying the worlds and updating
    // views is all done in reaction to the reward screen being shown and hidden.
    while (!SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing) {
      yield return null;
    }
    while (SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing) {
      yield return null;
    }
    yield return CoroutineUtil.WaitForSecondsRealtime(0.05f);
    // Use back to remove this as the top view controller, if there is one.
    Back();
  }
}

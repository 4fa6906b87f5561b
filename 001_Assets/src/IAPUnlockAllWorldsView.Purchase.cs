using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

// The product loading and the purchase button of the unlock-all-worlds popup; the rest of the
// class is in IAPUnlockAllWorldsView.cs.
public partial class IAPUnlockAllWorldsView
{
  // The unlock-all-worlds product is the first of the misc products (as IAPProductManager treats it).
  private static string UnlockAllWorldsIAP => IAPProductManager.MiscProducts[0];

  private IEnumerator LoadIAPProduct () {
    while (!UnityIAP.IsInitialized) {
      yield return null;
    }
    Product product = UnityIAP.GetProductByIAPId(UnlockAllWorldsIAP);
    string price = product != null ? product.metadata.localizedPriceString : Singleton<TSLocalization>.Instance.GetTranslation("common_buy_btn");
    unlockAllWorldsProduct = new StoreProductData(product != null ? UnlockAllWorldsIAP : string.Empty, price);
    UpdateText(unlockAllWorldsProduct);
  }

  public void OnPurchaseButtonClick () {
    if (inputBlocked || UnityIAP.IsPurchasing) {
      return;
    }
    if (unlockAllWorldsProduct == null || string.IsNullOrEmpty(unlockAllWorldsProduct.iap)) {
      Singleton<UnityIAP>.Instance.ReInitialize();
      PopupUtil.Show("error_nointernet", true);
      return;
    }
    UnityIAP.IsPurchasing = true;
    if (UnityIAP.CanMakePayments) {
      ShowPurchaseOverlay();
      UnityIAP.Purchase(unlockAllWorldsProduct.iap, OnIAPPurchaseCallback);
    } else {
      OnIAPPurchaseCallback(PurchaseFailureReason.PurchasingUnavailable.ToString());
    }
  }
}

using UnityEngine;

public class URIAPButton: MonoBehaviour {
    [SerializeField] string iap;
    [SerializeField] GameObject objectPurchasingOverlay;
    [SerializeField] CanvasGroup removeAdContainer;

    PlayerData PlayerData { get { return GameController.PlayerData; } }
    ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    void OnEnable() {
        if (removeAdContainer != null) {
            removeAdContainer.alpha = 0;
        }
    }

    public void OnPurchaseButtonClick() {
        //If the remove add container alpha is 0 (meaning the add package has been purchased) don't execute the button.
        #if UNITY_EDITOR
        Debug.LogError("[URIAPButton][OnPurchaseButtonClick] Trying to purchase " + iap);
        #endif
		if (removeAdContainer != null && removeAdContainer.alpha < 0.1f) {
			return;
		}

        if (UnityIAP.IsPurchasing) {
            Debug.LogError("Already purchasing!");
            return; // Do not spam purchases
        }

        if (!UnityIAP.IsInitialized) {
            Singleton<UnityIAP>.Instance.ReInitialize();
            PopupUtil.Show("error_nointernet", true, null);
            return;
        }

        UnityIAP.IsPurchasing = true;

        if (UnityIAP.CanMakePayments) {
            if (objectPurchasingOverlay != null) objectPurchasingOverlay.SetActive(true);
            UnityIAP.Purchase(iap, (msg) => this.OnIAPPurchaseCallback(msg));
        } else {
            OnIAPPurchaseCallback(UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable.ToString());
        }
    }

    private void OnIAPPurchaseCallback(string msg) {
        if (objectPurchasingOverlay != null) objectPurchasingOverlay.SetActive(false);
        UnityIAP.IsPurchasing = false;

        int iapCurrencyGiven = 0;
        if (int.TryParse(msg, out iapCurrencyGiven)) {
            if (removeAdContainer != null) {
                removeAdContainer.alpha = 0;
            }
        } else {
            Debug.LogError("OnPurchaseCallback: " + msg);
            UnityIAP.ShowErrorPopupForMessage(msg);
        }
    }
}

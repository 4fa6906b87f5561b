using UnityEngine;

public class LimitedTimeOfferView : MonoBehaviour
{
    #region Private/Protected/Public members/properties
    [SerializeField]
    private IAPPackView packButtonView1 = null; // Butten views of the packs. Used to show the packs
    [SerializeField]
    private IAPPackView packButtonView2 = null;
    [SerializeField]
    private IAPStoreView storeButtonView = null;
    [SerializeField]
    private IAPPackView fallbackPackbuttonView = null;

    //-----------PACK VIEWS AND ITEM VIEWS-----------
    [Header("External elements")]
    [SerializeField] // Views for the popups. Used to show the popups.
    private IAPPackView packItemPopup = null;
    [SerializeField]
    private IAPStoreView storeItemPopup = null;


    /*--NEEDS TO BE AN INSPECTOR SETTING SO THDESIGNER CAN DISABLE IT!--*/
    [SerializeField]
    private bool showPackOffer1 = true;
    [SerializeField]
    private bool showPackOffer2 = true;
    [SerializeField]
    private bool showStore = true;

    private int packId1 = -1;
    private int packId2 = -1;
    private int packIdFallback = int.MinValue;
    private string iapToShow = string.Empty;

    // get the player data
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    // get the datasheet data
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    // check whther one of the views is shown
    public bool IsShowing { get { return packButtonView1.IsShowing || storeButtonView.IsShowing; } }
    #endregion

    #region Methods

    //SetUp for the packies
    void Start()
    {
        packButtonView1.gameObject.SetActive(false);
        packButtonView2.gameObject.SetActive(false);
        storeButtonView.gameObject.SetActive(false);
        fallbackPackbuttonView.gameObject.SetActive(false);

        packId1 = DataSheet.IAPPacks.GetPackIdByLimitedOfferKey("limited_offer_pack_2"); // And from the datasheet get the right packid. which is in the excel sheet
        packId2 = DataSheet.IAPPacks.GetPackIdByLimitedOfferKey("limited_offer_pack_1"); // And from the datasheet get the right packid. which is in the excel sheet
        packIdFallback = DataSheet.Settings.GetInt("limited_time_is_over_pack_id"); // Same as the packid

        iapToShow = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");

        if (string.IsNullOrEmpty(iapToShow))
        {
            Debug.LogError("No iapToShow has been set, Please verify that het STOREITEMS tab in the datasheet has been set up correctly. ");
        }
        if (packId1 == -1)
        {
            Debug.LogError("No packid 1 has been set, Please verify that het IAPPACKS tab in the datasheet has been set up correctly. ");
        }
        if (packId2 == -1)
        {
            Debug.LogError("No packid 2 has been set, Please verify that het IAPPACKS tab in the datasheet has been set up correctly. ");
        }
    }

    //Show the packs if there are enabled
    public void ShowButtons()
    {   
        if (TutorialManager.TutorialState != TutorialState.Initial) { return; }

        PackHighlightEffect.SetHighlightEffect(true);

        // if the object isnt active show the gameobjects
        if (!gameObject.activeSelf) gameObject.SetActive(true);

        if (!packButtonView1.IsShowing || !packButtonView2.IsShowing || !storeButtonView.IsShowing)
        {
            StartCoroutine(ShowTimedPackRoutine()); // delay the showing of packs.
        }
    }

    /// <summary>
    /// Shows the timed packs after waiting a single frame
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator ShowTimedPackRoutine()
    {
        yield return null;  // wait a single frame

        bool packOffer1IsShown = false;
        bool packOffer2IsShown = false;
        bool packStoreIsShown = false;

        if (showPackOffer1 && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_pack_1"))
        {
            if (packId1 == -1)
            {
                Debug.LogError("No packid 1 has been set, Please verify that het IAPPACKS tab in the datasheet has been set up correctly. ");
                yield break;
            }

            if (!PlayerData.Packs.DidBuyPack(packId1)) packButtonView1.ShowPurchaseButton(packId1);
            else if (packButtonView1.IsShowing) packButtonView1.Hide();

            packOffer1IsShown = true;
        }
        else if (packButtonView1.IsShowing) //if it cant show the timed pack then hide it.
        {
            packButtonView1.Hide();
        }

        if (showPackOffer2 && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_pack_2"))
        {
            if (packId2 == -1)
            {
                Debug.LogError("No packid 2 has been set, Please verify that het IAPPACKS tab in the datasheet has been set up correctly. ");
                yield break;
            }

            if (!PlayerData.Packs.DidBuyPack(packId2)) packButtonView2.ShowPurchaseButton(packId2);
            else if (packButtonView2.IsShowing) packButtonView2.Hide();

            packOffer1IsShown = true;
        }
        else if (packButtonView2.IsShowing) //if it cant show the timed pack then hide it.
        {
            packButtonView2.Hide();
        }

        if (showStore && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds") )
        {
            if (string.IsNullOrEmpty(iapToShow))
            {
                Debug.LogError("No iapToShow has been set, Please verify that het STOREITEMS tab in the datasheet has been set up correctly. ");
                yield break;
            }

            storeButtonView.ShowPurchaseButton(iapToShow);

            packStoreIsShown = true;
        }
        else if (storeButtonView.IsShowing) //if it cant show the timed pack then hide it.
        {
            storeButtonView.Hide();
        }

        if (!packOffer1IsShown && !packOffer2IsShown && !packStoreIsShown)    // if nothing is shown then show the fallback
        {
            if (packIdFallback == int.MinValue) yield break;

            if (PlayerData.Packs.DidBuyPack(packIdFallback))
            {
                fallbackPackbuttonView.Hide();
                yield break;
            }

            fallbackPackbuttonView.ShowPurchaseButton(packIdFallback);
        }
    }

    //Hide the packs
    public void Hide()
    {
        if (packButtonView1.IsShowing)
        {
            packButtonView1.Hide();
        }

        if (packButtonView2.IsShowing)
        {
            packButtonView2.Hide();
        }

        if (storeButtonView.IsShowing)
        {
            storeButtonView.Hide();
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Start pop-up with the IAP pack
    /// </summary>
    public void OnOpenPack1PopupClicked()
    {
        packItemPopup.ShowPurchaseButton(packId1, true);
    }

    /// <summary>
    /// Start pop-up with the IAP pack
    /// </summary>
    public void OnOpenPack2PopupClicked()
    {
        packItemPopup.ShowPurchaseButton(packId2, true);
    }


    /// <summary>
    /// Start pop-up with the IAP pack
    /// </summary>
    public void OnOpenFallbackPackPopupClicked()
    {
        packItemPopup.ShowPurchaseButton(packIdFallback, true);
    }

    /// <summary>
    /// Start pop-up with the store IAP
    /// </summary>
    public void OnOpenStorePopupClicked()
    {
        storeItemPopup.ShowPurchaseButton(iapToShow, true);
    }


    #endregion
}

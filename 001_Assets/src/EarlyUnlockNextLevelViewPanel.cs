/*
 * Panel that offers to unlock the next level early, through a rewarded ad or, when ads are
 * unavailable, for a diamond price read from settings. SetValues must be called first, since it
 * stores the level id, the price and the two callbacks. Both unlock paths end in OnHasWatchedAd,
 * which records the level score and saves. It then hides the panel and calls the no-thanks
 * callback before the watched-ad callback.
 */
using System;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class EarlyUnlockNextLevelViewPanel : MonoBehaviour
{
    [SerializeField]
    private Button buttonBuyWithAds;
    [SerializeField]
    private Button buttonBuyWithDiamonds;
    [SerializeField]
    private Text textUnlockLevel;
    [SerializeField]
    private Text textDiamondsAmount;

    [Header("External elements")]
    [SerializeField] 
    private IAPInstantBuyCurrencyPopupView instantBuyCurrencyView;
    [SerializeField] 
    private IAPStoreView storeIAPPopupView;

    private Action onHasWatchedAd;
    private Action onHasClickedNoThanks;

    /// <summary>
    /// Set once an ad has been requested, so repeated taps do not request more ads. Only SetValues
    /// clears it.
    /// </summary>
    private bool blockInput;

    private int levelId;
    private int diamondsAmount;

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    /// <summary>
    /// The diamond price is read only when ads are unavailable. A setting that fails to parse
    /// leaves the price at 0, and the price text is then left unchanged.
    /// </summary>
    public void SetValues(bool adsAvailable, int levelId, Action onHasWatchedAd, Action onHasClickedNoThanks)
    {
        this.onHasWatchedAd = onHasWatchedAd;
        this.onHasClickedNoThanks = onHasClickedNoThanks;
        this.levelId = levelId;

        if (!adsAvailable)
        {
            string diamondsStr = DataSheet.Settings.Get("level_unlock_diamond_cost");
            int.TryParse(diamondsStr, out diamondsAmount);

            if (diamondsAmount != 0)
            {
                textDiamondsAmount.text = diamondsStr;
            }
        }

        string unlockLevelText = Singleton<TSLocalization>.Instance.GetTranslation("unlocklevel_message");
        textUnlockLevel.text = string.Format(unlockLevelText, levelId);

        blockInput = false;
        buttonBuyWithAds.gameObject.SetActive(adsAvailable);
        buttonBuyWithDiamonds.gameObject.SetActive(!adsAvailable);
    }

    public void OnUnlockLevelButtonClicked()
    {
        if (blockInput)
        {
            return;
        }

        FabricEvents.LogShowVideoAdEvent("Unlock Next Level");
        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnHasWatchedAd);

        blockInput = true;
    }

    /// <summary>
    /// When the player cannot pay, the limited-offer purchase is shown only if the store popup
    /// exists, the price is at most 1850 and that offer's cooldown is active. Otherwise the
    /// instant-buy popup is shown for the price.
    /// </summary>
    public void OnUnlockLevelWithDiamondsButtonClicked()
    {
        if (!PlayerData.Currencies.HasEnoughDiamondsForValue(diamondsAmount))
        {
            string monetizationKey = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");
            
            bool canBuyBiggerDimondsSpecialOffer = 
                storeIAPPopupView != null &&
                diamondsAmount <= 1850 &&
                PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds"); 

            if (canBuyBiggerDimondsSpecialOffer)
            {
                storeIAPPopupView.ShowPurchaseButton(monetizationKey);
            }
            else
            {
                instantBuyCurrencyView.Show(diamondsAmount, false);                        
            }
            
            return;
        }

        // After the diamonds are taken, the unlock continues exactly as after a successful ad.
        PlayerData.Currencies.AddDiamonds(-diamondsAmount, "Unlock Next Level", "Level Select");
        SpilWalletUtil.SendWalletEvent("Unlock Next Level");
        OnHasWatchedAd(true);
    }

    public void OnNoThanksClicked()
    {
        gameObject.SetActive(false);

        if (onHasClickedNoThanks != null)
        {
            onHasClickedNoThanks();
        }
    }

    /// <summary>
    /// Success records the level score and saves, then refreshes the world view if one exists. Both
    /// outcomes hide the panel and call the no-thanks callback, and the watched-ad callback runs
    /// afterwards in either case.
    /// </summary>
    private void OnHasWatchedAd(bool succes)
    {
        if (succes)
        {
            GameController.PlayerData.LevelScores.SetLevelScore(levelId, 0, 3600, false);
            Singleton<GameController>.Instance.SavePlayerData();

            if (SingleSceneSingleton<WorldController>.Instance != null)
            {
                SingleSceneSingleton<WorldController>.Instance.Refresh();
            }

            OnNoThanksClicked();
        }
        else
            OnNoThanksClicked();

        if (onHasWatchedAd != null)
        {
            onHasWatchedAd();
        }
    }
}

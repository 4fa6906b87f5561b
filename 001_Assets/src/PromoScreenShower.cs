/*
 * Picks and shows one promotional popup from a configured rotation of promo types: a pack preview,
 * a rate-the-app reward or a tease for another app. Ineligible entries recurse to another index,
 * capped at ten attempts. A successful call stores the next rotation index, saves player data and
 * returns the type shown. Pack previews also set IsShowingPreviewPopup until their close callback
 * clears it.
 */
using System.Collections;
using UnityEngine;

public class PromoScreenShower : MonoBehaviour
{
    [SerializeField] private PackPopupViewController packpopupViewController;
    public static bool IsShowingPreviewPopup { get; private set; }

    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;

    private GameController GameController => Singleton<GameController>.Instance;

    public PromoType ShowPromoPopups(System.Action onPackPopupClosedCallback = null, int index = 0, int tries = 0)
    {
        // Each skipped entry adds one to tries; on the tenth, Unkown is returned without saving
        // anything.
        if (tries == 10)
        {
            return PromoType.Unkown;
        }

        if (GameController.debugMessagesActive)
        {
            Debug.Log("Showing promo popup!");
        }

        var promoType = DataSheet.Settings.GetPromotypeForIndex(index);

        switch (promoType)
        {
            case PromoType.Unkown:
                // An unknown entry restarts the rotation from index 0.
                return ShowPromoPopups(onPackPopupClosedCallback, 0, tries + 1);
            case PromoType.AnimatedPack:
                var previewPackIndex = PlayerData.PreviewPackToShowIndex;
                int packId = DataSheet.Settings.GetPreviewPackIdentifierForIndex(previewPackIndex);

                // -1 means the preview pack pointer ran past the configured packs; it wraps to 0
                // and the same promo index is tried again.
                if (packId == -1)
                {
                    PlayerData.PreviewPackToShowIndex = 0;
                    return ShowPromoPopups(onPackPopupClosedCallback, index, tries + 1);
                }

                var pack = DataSheet.IAPPacks.GetById(packId);
                // A missing pack also advances both the pack pointer and the promo index.
                if (pack == null || PlayerData.Packs.DidBuyPack(pack.id))
                {
                    PlayerData.PreviewPackToShowIndex = PlayerData.PreviewPackToShowIndex + 1;
                    // このスキンパックくれるIAP全部買ってるときにプレビューポップアップ見せない
                    return ShowPromoPopups(onPackPopupClosedCallback, index + 1, tries + 1);
                }
                
                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Showing pack preview!");
                }

                // The close callback first clears IsShowingPreviewPopup and then runs the caller's
                // callback.
                packpopupViewController.Show(pack, () => { OnClosedPackPreview(); onPackPopupClosedCallback?.Invoke(); });
                IsShowingPreviewPopup = true;

                PlayerData.PreviewPackToShowIndex = PlayerData.PreviewPackToShowIndex + 1;
                break;
            case PromoType.Rate:
                // HasSeenUserRateAppToday is set just below, so within one day a later pass skips
                // this entry.
                bool canShowRate = !PlayerData.DidUserRateApp && !PlayerData.HasSeenUserRateAppToday;
                if (!canShowRate)
                {
                    return ShowPromoPopups(onPackPopupClosedCallback, index + 1, tries + 1);
                }

                PlayerData.HasSeenUserRateAppToday = true;
                
                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Showing rate!");
                }

                StartCoroutine(ShowRewardAfterDelay(RewardSource.TeaseRateApp));
                break;
            case PromoType.MyDolphinShow:
                bool hasCorrectLanguage = true;
                if (Singleton<TSLocalization>.Instance.CurrentLanguage != null)
                {
                    // Only "de-DE" blocks the tease; with no current language it is allowed.
                    hasCorrectLanguage =
                        Singleton<TSLocalization>.Instance.CurrentLanguage.languageString != "de-DE";
                }

                if (!hasCorrectLanguage || PlayerData.purchasedAnyIAP)
                {
                    return ShowPromoPopups(onPackPopupClosedCallback, index + 1, tries + 1);
                }

                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Showing MDS!");
                }

                StartCoroutine(ShowRewardAfterDelay(RewardSource.TeaseMyDolphinShowApp));
                break;
        }

        // Stores the index actually shown plus one, so the next call can continue after it.
        PlayerData.PromotypeToShowIndex = index + 1;
        GameController.SavePlayerData();
        return promoType;
    }

    private IEnumerator ShowRewardAfterDelay(RewardSource reward)
    {
        // Uses real time, so a changed time scale does not delay the reward.
        yield return CoroutineUtil.WaitForSecondsRealtime(1);
        SingleSceneSingleton<RewardManager>.Instance.Reward(reward);
    }

    private void OnClosedPackPreview()
    {
        IsShowingPreviewPopup = false;
    }
}

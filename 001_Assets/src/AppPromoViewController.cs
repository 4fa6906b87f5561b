/*
 * Handles a promo screen's two buttons, each ignored while navigation is missing or mid-transition
 * and otherwise going back. The show button also records, once, that the promo was seen, saving
 * player data, and then opens an external page.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;

public class AppPromoViewController : TSViewController
{
    public void OnShowDolphinShowClicked()
    {
        if (NavigationController == null || NavigationController.IsInTransition)
            return;

        if(GameController.PlayerData != null && GameController.PlayerData.DidUserHasSeenMyDolphinApp == false)
        {
            GameController.PlayerData.DidUserHasSeenMyDolphinApp = true;
            Singleton<GameController>.Instance.SavePlayerData();
        }

        Back();

        Application.OpenURL("http://promo.example/app-promo");
    }

    public void OnNoThanksClicked()
    {
        if (NavigationController == null || NavigationController.IsInTransition)
            return;

        Back();
    }
}

/*
 * Brings up the game's singletons one at a time in a coroutine, with a frame or a short delay
 * between steps. Once GameController's data sheet and player data exist, it clears the splash
 * screen's wait flag.
 */
using System.Collections;
using UnityEngine;
using SpilGames.Unity;

public class URSingletonCreator : MonoBehaviour
{
    [SerializeField]
    private Spil SpilSDK;

    IEnumerator Start()
    {
        yield return CoroutineUtil.WaitForSeconds(0.1f);
        Singleton<TSLocalization>.Init();
        while (!Singleton<TSLocalization>.Instance.isInitialized) yield return null;
        yield return null;
        // SpilSDK is assigned in the Inspector, and this call runs only after localization reports
        // that it is initialized.
        SpilSDK.Initialize();
        yield return CoroutineUtil.WaitForSeconds(0.05f);
        Singleton<UnityIAP>.Init();
        yield return null;
        Singleton<SocialAchievements>.Init();
        yield return null;
        Singleton<SocialLeaderboards>.Init();
        yield return null;
        Singleton<LeaderboardController>.Init();
        yield return null;
        Singleton<LocalNotifications>.Init();
        yield return null;
        Singleton<TutorialManager>.Init();
        yield return null;
        Singleton<NotificationsRewardHandler>.Init();
        yield return null;
        Singleton<GameController>.Init();
        yield return null;
        while (GameController.DataSheet == null || GameController.PlayerData == null) yield return null;
        SplashScreenShower.IsWaitingToLoadNewScene = false;
    }
}

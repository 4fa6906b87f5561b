/*
 * Persistent object that waits until player data exists and the popup scene is loaded, then waits
 * one more second. If the player has a stored login token, it starts a Facebook login and destroys
 * itself when that login answers; with no token it destroys itself at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SocialLoginTrigger : MonoBehaviour 
{
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    private SocialNetworkWrapper SocialNetworkWrapper { get { return SocialNetworkWrapper.Instance; } }

    private string popupSceneName = "PopupScene";

    void Awake()
    {
        // Kept across scene loads so the Start coroutine can keep running while scenes change.
        DontDestroyOnLoad(this.gameObject);
    }

    IEnumerator Start()
    {
        while (PlayerData == null)
        {
            yield return null;
        }

        // Wait for popup scene to load
        while (SceneManager.GetSceneByName(popupSceneName) == default(Scene))
        {
            // Polls every 0.1 seconds of real time until the popup scene is found.
            yield return CoroutineUtil.WaitForSecondsRealtime(0.1f);
        }

        yield return CoroutineUtil.WaitForSeconds(1);

        if (!string.IsNullOrEmpty(PlayerData.LoginToken))
        {
            if (!SocialNetworkWrapper.IsLoggingInToNetwork(TSSocialNetwork.Facebook) &&
                !SocialNetworkWrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook))
            {
                // The object is destroyed only in this callback, so if a login is already running
                // or done, nothing here destroys it.
                SocialNetworkWrapper.LoginToNetwork(TSSocialNetwork.Facebook, OnFacebookLoggedIn);
            }
        } else {
            Destroy(this.gameObject);
        }
    }

    private void OnFacebookLoggedIn(bool success, string response)
    {
        Destroy(this.gameObject);
    }

}

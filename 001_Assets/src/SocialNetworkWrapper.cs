/*
 * Singleton that tracks social network sessions in two lists: networks still logging in and
 * networks already logged in. A login creates the network object, adds it to the loading list and
 * shows a logging-in popup. OnLoginResponse then hides that popup and moves the network to the
 * active list on success. On success it calls the stored login callback after player data is
 * downloaded; on failure it calls it at once. Each frame and on focus changes, events are
 * forwarded to the networks, and the query methods look up the first active entry for a given
 * network.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class SocialNetworkWrapper : Singleton<SocialNetworkWrapper>
{
    /// <summary>
    /// Networks whose login succeeded; the query methods search only this list.
    /// </summary>
    List<BaseSocialNetwork> activeSocialNetworks = new List<BaseSocialNetwork>();
    /// <summary>
    /// Networks with a login in progress; they get LoadingUpdate and focus events instead of
    /// Update.
    /// </summary>
    List<BaseSocialNetwork> loadingSocialNetworks = new List<BaseSocialNetwork>();

    /// <summary>
    /// Holds only the latest caller's callback, since each LoginToNetwork call overwrites it.
    /// </summary>
    System.Action<bool, string> loginCallback;

    private void Update()
    {
        for (int i = 0; i < loadingSocialNetworks.Count; i++)
            loadingSocialNetworks[i].LoadingUpdate();

        for (int i = 0; i < activeSocialNetworks.Count; i++)
            activeSocialNetworks[i].Update();
    }

    void OnApplicationFocus(bool isFocused)
    {
        for (int i = 0; i < loadingSocialNetworks.Count; i++)
            loadingSocialNetworks[i].OnApplicationFocus(isFocused);
    }

    public void LoginToNetwork(TSSocialNetwork network, System.Action<bool, string> response = null)
    {
        if (IsLoggedInToNetwork(network))
        {
            Debug.LogError("Unable to login to network, because we are already logged in!");
            response(false, "already_loggedin");
            return;
        }

        if (IsLoggingInToNetwork(network))
        {
            Debug.LogError("Unable to login to network, because we are already logging in!");
            response(false, "already_loggingin");
            return;
        }

        BaseSocialNetwork socialNetwork = null;
        // Only Facebook is handled here; any other network leaves socialNetwork null, so the
        // method logs an error and returns without calling the response.
        switch (network)
        {
            case TSSocialNetwork.Facebook:
                socialNetwork = new SocialNetworkFacebook(TSSocialNetwork.Facebook);
                break;
        }

        if (socialNetwork == null)
        {
            Debug.LogError("Unsupported network login!");
            return;
        }
        else
        {
            // Stored in the field before Login starts, because OnLoginResponse reads the callback
            // from there.
            loginCallback = response;
            loadingSocialNetworks.Add(socialNetwork);
            socialNetwork.Login(OnLoginResponse);
            PopupUtil.Show("social_logging_in", true, null);
        }
    }

    public void LogoutOfAllNetworks()
    {
        // Logs out the networks in both lists, including those still logging in, and only then
        // empties both lists.
        for (int i = 0; i < loadingSocialNetworks.Count; i++)
            loadingSocialNetworks[i].Logout();

        for (int i = 0; i < activeSocialNetworks.Count; i++)
            activeSocialNetworks[i].Logout();

        loadingSocialNetworks.Clear();
        activeSocialNetworks.Clear();
    }

    public void LogoutOfNetwork(TSSocialNetwork network)
    {
        // Returns at once when the network is in neither list.
        if (!IsLoggedInToNetwork(network) && !IsLoggingInToNetwork(network))
            return;

        for (int i = 0; i < loadingSocialNetworks.Count; i++)
        {
            if (loadingSocialNetworks[i].socialNetwork == network)
            {
                loadingSocialNetworks[i].Logout();
                loadingSocialNetworks.RemoveAt(i);
            }
        }

        for (int i = 0; i < activeSocialNetworks.Count; i++)
        {
            if (activeSocialNetworks[i].socialNetwork == network)
            {
                activeSocialNetworks[i].Logout();
                activeSocialNetworks.RemoveAt(i);
            }
        }
    }

    void OnLoginResponse(BaseSocialNetwork socialNetwork, string response)
    {
        // A null or empty response means success; any other text is an error code, and
        // "user_cancelled" counts as a failure that shows no failure popup.
        bool success = string.IsNullOrEmpty(response);

        if (!success && response != "user_cancelled")        
            PopupUtil.Show("facebook_login_failed", true, null);        

        PopupUtil.Hide("social_logging_in", true, PopupViewController.PopupActionType.Close);

        // Removed from the loading list in every case, so IsLoggingInToNetwork turns false and a
        // later login is allowed.
        loadingSocialNetworks.Remove(socialNetwork);

        if (success)
        {
            activeSocialNetworks.Add(socialNetwork);

            // On success the caller is told only once DownloadPlayerData calls back; the
            // PlayerData passed in is not used here.
            DataManager.Instance.DownloadPlayerData(
                (PlayerData playerdata) =>
                {
                    if (loginCallback != null)
                        loginCallback(success, response);
                });
        } else {        
            if (loginCallback != null)
                loginCallback(success, response);
        }
    }

    public string GetIdentifierFromNetwork(TSSocialNetwork network)
    {
        // Returns the first matching active network's identifier, or an empty string when that
        // network is not logged in.
        for (int i = 0; i < activeSocialNetworks.Count; i++)
        {
            if (activeSocialNetworks[i].socialNetwork == network)
            {
                return activeSocialNetworks[i].PlayerIdentifier;                
            }
        }

        return string.Empty;
    }

    public string GetNameFromNetwork(TSSocialNetwork network)
    {
        for (int i = 0; i < activeSocialNetworks.Count; i++)
        {
            if (activeSocialNetworks[i].socialNetwork == network)
            {
                return activeSocialNetworks[i].PlayerRealName;
            }
        }

        return string.Empty;
    }

    public Texture2D GetProfilePictureFromNetwork(TSSocialNetwork network)
    {
        for (int i = 0; i < activeSocialNetworks.Count; i++)
        {
            if (activeSocialNetworks[i].socialNetwork == network)
            {
                return activeSocialNetworks[i].PlayerPicture;                
            }
        }

        return null;
    }

    /// <summary>
    /// Facebook only atm
    /// </summary>
    public void GetProfilePictureForPlayerFromNetwork(TSSocialNetwork network, System.Action<bool, IGraphResult> callback, string playerId)
    {
        // If the network is not logged in, nothing is requested and the callback is never called.
        for (int i = 0; i < activeSocialNetworks.Count; i++)
        {
            if (activeSocialNetworks[i].socialNetwork == network)
            {
                activeSocialNetworks[i].GetProfilePictureForPlayer(callback, playerId);
                break;
            }
        }
    }

    public bool IsLoggedInToNetwork(TSSocialNetwork network)
    {
        for (int i = 0; i < activeSocialNetworks.Count; i++)
        {
            if (activeSocialNetworks[i].socialNetwork == network)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsLoggingInToNetwork(TSSocialNetwork network)
    {
        for (int i = 0; i < loadingSocialNetworks.Count; i++)
        {
            if (loadingSocialNetworks[i].socialNetwork == network)
            {
                return true;
            }
        }

        return false;
    }    
}

/*
 * Signs the player in through the Facebook SDK, exchanges the SDK access token for a game login
 * token through a "login" web request, and reports the outcome once through the callback given to
 * Login. Login either starts the SDK login at once or, before the SDK has finished initializing,
 * sets a flag that InitCallback acts on. A successful AuthCallback leads to LoginToServer, whose
 * request LoadingUpdate polls until OnLoginRequestFinished stores the token and shows a reward or
 * success popup. Focus changes tracked in OnApplicationFocus and timed in LoadingUpdate turn a
 * login that never calls back into "user_cancelled". Separately, Update fetches the player's id,
 * name and picture whenever the SDK is logged in.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using Pribelor.Event.WebRequest.Response;

public sealed class SocialNetworkFacebook : BaseSocialNetwork
{
    /// <summary>
    /// Reply of the server's login request; OnLoginRequestFinished reads only LoginToken and
    /// IsNewConnection.
    /// </summary>
    [Serializable]
    public class LoginResponse
    {
        public int     Id;
        public string  FacebookId;
        public string  Name;
        public string  LoginToken;
        public bool    IsNewConnection;
    }

    /// <summary>
    /// Permissions used by InitCallback and by the retry after an invalid token; Login builds an
    /// equal list of its own.
    /// </summary>
    private readonly List<string> facebookLoginOptions = new List<string> { "public_profile", "user_friends" }; 
    /// <summary>
    /// Held until RaiseLoginCallback invokes it and sets it to null, so one Login gets at most one
    /// report.
    /// </summary>
    private Action<BaseSocialNetwork, string> loginCallback;

    private static Action acn;
    AccessToken facebookAccessTokenData;
    /// <summary>
    /// Set when Login runs before the SDK is initialized; InitCallback clears it and starts the
    /// login then.
    /// </summary>
    bool didCallLogin;
    /// <summary>
    /// True only while an SDK login dialog is pending; the focus-based cancel checks depend on it.
    /// </summary>
    bool isFBLoggingIn;
    bool didLoseFocusDuringLogin;
    bool didRegainFocusDuringLogin;
    /// <summary>
    /// Both request flags stop Update from sending a new Graph request every frame while one is in
    /// flight; each callback clears its flag, so a failed fetch is sent again on a later frame.
    /// </summary>
    bool hasSentIdRequest;
    bool hasSentProfilePictureRequest;

    /// <summary>
    /// Unscaled time when LoadingUpdate first saw focus come back during a login; 0 means not yet
    /// started.
    /// </summary>
    float loseRegainFocusLoginTime;

    /// <summary>
    /// Non-null while the server login is pending; LoadingUpdate polls it each frame.
    /// </summary>
    WebRequest<LoginResponse> activeLoginRequest;

    public SocialNetworkFacebook(TSSocialNetwork network) 
        : base(network) 
    {
        isFBLoggingIn = false;
        didLoseFocusDuringLogin = false;
        didRegainFocusDuringLogin = false;
        loseRegainFocusLoginTime = 0.0f;

        // FB.Init completes later through InitCallback; an SDK that is already initialized only
        // needs ActivateApp.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity, null);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    public override string PlayerIdentifier { get; protected set; }
    public override string PlayerRealName   { get; protected set; }
    public override Texture2D PlayerPicture { get; protected set; }

    public override void Login(Action<BaseSocialNetwork, string> loginCallback)
    {
        this.loginCallback = loginCallback;

        // Clears focus state left from an earlier attempt so it can't trigger a false cancel for
        // this one.
        isFBLoggingIn = false;
        didLoseFocusDuringLogin = false;
        didRegainFocusDuringLogin = false;
        loseRegainFocusLoginTime = 0.0f;

        if( !FB.IsInitialized )
        {
            didCallLogin = true;
        }
        else
        {
            var perms = new List<string>() { "public_profile", "user_friends"};
            isFBLoggingIn = true;
            FB.LogInWithReadPermissions(perms, AuthCallback);
        }
    }

    public override void Logout()
    {
        // Clears only the stored game login token; the SDK session is left as it is.
        GameController.PlayerData.SetLoginToken(string.Empty);
    }

    void InitCallback()
    {
        if (FB.IsInitialized)
        {
			FB.ActivateApp();

            if (didCallLogin)
            {
                didCallLogin = false;

                // Without a stored game token, the SDK login is always shown, even if an SDK
                // session exists.
                if (string.IsNullOrEmpty(GameController.PlayerData.LoginToken))
                {
                    isFBLoggingIn = true;
                    FB.LogInWithReadPermissions(facebookLoginOptions, AuthCallback);
                }
                else
                {
                    // In the editor a stored token counts as success at once, with no SDK or
                    // server call.
                    if(Application.isEditor)
                    {
                        RaiseLoginCallback(null);
                        return;
                    }

#pragma warning disable 0162
                    if (!FB.IsLoggedIn)
                    {
                        isFBLoggingIn = true;
                        FB.LogInWithReadPermissions(facebookLoginOptions, AuthCallback);
                    }
                    else
                    {
                        // With a stored token and a live SDK session, success is reported without
                        // calling LoginToServer.
                        facebookAccessTokenData = AccessToken.CurrentAccessToken;
                        Debug.Log(facebookAccessTokenData);
                        RaiseLoginCallback(null);
                    }
#pragma warning restore 0162
                }
            }

        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

	void RaiseLoginCallback(string errorMsg)
	{
		Debug.Log("RaiseLoginCallback error = " + errorMsg);

        // State is reset before the callback runs, so the object is idle when the caller reacts; a
        // null errorMsg means success.
        activeLoginRequest = null;
        isFBLoggingIn = false;
        didLoseFocusDuringLogin = false;
        didRegainFocusDuringLogin = false;
        loseRegainFocusLoginTime = 0.0f;

        if (loginCallback != null)
        {
            loginCallback(this, errorMsg);

            loginCallback = null;
        }
    }

	void OnHideUnity(bool isUnityShown)
	{
        Debug.LogError("FB called OnHideUnity: " + isUnityShown);
    }

	void AuthCallback(ILoginResult result)
    {
        isFBLoggingIn = false;

        // Success needs all three: an SDK session, no error text and no cancel.
        if (FB.IsLoggedIn && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
        {
            // AccessToken class will have session details
            facebookAccessTokenData = AccessToken.CurrentAccessToken;

            // Print current access token's User ID
            Debug.Log(facebookAccessTokenData.UserId);

            // Print current access token's granted permissions
            foreach (string perm in facebookAccessTokenData.Permissions)
            {
                Debug.Log(perm);
            }

            Debug.Log("Access token received");

            LoginToServer();
        }
        else if(string.IsNullOrEmpty(result.Error) || result.Cancelled)
        {
            RaiseLoginCallback("user_cancelled");
        }
        else
        {
            Debug.Log("User login failed! Error = " + result.Error);

            RaiseLoginCallback(result.Error);
        }
    }

    void LoginToServer()
    {
        LoginRequest postData = new LoginRequest()
        {
            access_token = facebookAccessTokenData.TokenString,
        };

        // The request is not awaited here; LoadingUpdate checks IsDone each frame and then calls
        // OnLoginRequestFinished.
        activeLoginRequest = new WebRequest<LoginResponse>("login", HttpRequestMethod.POST, postData, useCache: false);
    }

    public override void LoadingUpdate()
    {
        base.LoadingUpdate();

        // Stamps the first frame after focus came back during a login.
        if (didRegainFocusDuringLogin && loseRegainFocusLoginTime == 0)
        {
            loseRegainFocusLoginTime = Time.unscaledTime;
        }

        // Example: focus returns at 10.2 s; if AuthCallback hasn't cleared isFBLoggingIn by the
        // frame after 11.2 s, the login is reported as "user_cancelled". Unscaled time keeps this
        // running when the time scale is 0.
        if (loseRegainFocusLoginTime != 0 && 
            Time.unscaledTime > loseRegainFocusLoginTime + 1.0f && 
            isFBLoggingIn)
        {
            //For some reason nothing gets called on the authCallback if the user cancels, so we need this hack to detect a cancel for the android flow:
            RaiseLoginCallback("user_cancelled");
        }

        if (activeLoginRequest != null && activeLoginRequest.IsDone())
        {
            OnLoginRequestFinished();
        }
    }

    public override void Update()
    {
        // Runs whenever the SDK is logged in, whether or not the server login has finished.
        if( FB.IsLoggedIn )
        {
            if (string.IsNullOrEmpty(PlayerIdentifier) && !hasSentIdRequest)
            {
                GetFacebookOwnIdAndName();
            }
            if (PlayerPicture == null && !hasSentProfilePictureRequest)
            {
                GetOwnFacebookProfilePicture();
            }
        }
    }

    void OnLoginRequestFinished()
    {
        WebResponse<LoginResponse> response = activeLoginRequest.GetResponse();
        // Success needs both an empty error and parsed content.
        if (string.IsNullOrEmpty(response.Error) && response.content != null)
        {
            LoginResponse loginResponse = response.content;

            GameController.PlayerData.SetLoginToken(loginResponse.LoginToken);

            // The reward is granted only when the server reports a first connection, tagged "Menu"
            // or "Ingame" by whether the MainMenu scene is active.
            if (response.content.IsNewConnection)
            {
                bool isInMenu = TSSceneManager.IsActiveScene("MainMenu");

                string source = isInMenu ? "Menu" : "Ingame";

                DataReward fbReward = GameController.DataSheet.General.GetById("facebook_connected").rewardData;

                SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.FacebookConnect, fbReward, source);
                PopupUtil.Show("FacebookConnectRewardGive", true, delegate() { });
            }
            else
            {
                PopupUtil.Show("facebook_login_success", true);
            }

            RaiseLoginCallback(null);
        }
        else if(response.Error == "invalid_access_token")
        {
            GameController.PlayerData.SetLoginToken(null);
            didLoseFocusDuringLogin = false;
            didRegainFocusDuringLogin = false;
            loseRegainFocusLoginTime = 0.0f;

			isFBLoggingIn = true;
			FB.LogInWithReadPermissions(facebookLoginOptions, AuthCallback);
		}
        else
        {
            RaiseLoginCallback(response.Error);
        }

        // Stops LoadingUpdate from polling again, including on the retry branch, which doesn't go
        // through RaiseLoginCallback.
        activeLoginRequest = null;
    }

    public override void OnApplicationFocus(bool isFocused)
    {
        // A loss of focus followed by a regain during a pending SDK login marks the regain;
        // outside a login both flags are cleared.
        if (isFBLoggingIn)
        {
            if (!isFocused && !didLoseFocusDuringLogin)
            {
                didLoseFocusDuringLogin = true;
            }
            if (isFocused && didLoseFocusDuringLogin)
            {
                didRegainFocusDuringLogin = true;
            }
        }
        else
        {
            isFBLoggingIn = false;
            didLoseFocusDuringLogin = false;
            didRegainFocusDuringLogin = false;
        }

		// Losing focus while the server request is in flight reports "user_cancelled";
		// RaiseLoginCallback drops the request, so its later result is never read.
		if (!isFocused && !isFBLoggingIn &&activeLoginRequest != null)
		{
            //For some reason nothing gets called on the authCallback if the user cancels, so we need this hack to detect a cancel for the iOS flow:
            RaiseLoginCallback("user_cancelled");
        }
    }

	public override void GetProfilePictureForPlayer( System.Action<bool, IGraphResult> ProfilePhotoCallback, string playerId )
	{
		// With an empty id the method logs and returns without invoking ProfilePhotoCallback.
		if (string.IsNullOrEmpty(playerId))
		{
			Debug.LogError("No playerid set!");
			return;
		}

		FBAPIUtil.GetProfilePictureForFacebookId(playerId, ProfilePhotoCallback);
	}

    void GetOwnFacebookProfilePicture()
    {
        hasSentProfilePictureRequest = true;
        // "me" asks for the signed-in player's own picture; PlayerPicture is set only on a valid
        // texture.
        FBAPIUtil.GetProfilePictureForFacebookId("me", (bool succes, IGraphResult result) =>
        {
            if (succes && string.IsNullOrEmpty(result.Error) && result.Texture != null)
            {
                PlayerPicture = result.Texture;
            }
            hasSentProfilePictureRequest = false;
        });
    }

    void GetFacebookOwnIdAndName()
    {
        hasSentIdRequest = true;
        FB.API("/me?fields=id,first_name,last_name", HttpMethod.GET, (IGraphResult result) =>
        {
            if (FBAPIUtil.IsValidResult(result))
            {
                string firstName = string.Empty;
                string accountIdentifierStr = string.Empty;
                string lastName = string.Empty;

                if (result.ResultDictionary.TryGetValue("first_name", out firstName))
                {
                    // Appends to the current PlayerRealName instead of replacing it.
                    PlayerRealName += firstName;
                }

                if (result.ResultDictionary.TryGetValue("last_name", out lastName) && lastName.Length > 0)
                {
                    // Example: first "Ana" and last "Silva" give "Ana S.".
                    PlayerRealName = string.Format("{0} {1}.", PlayerRealName, lastName[0]);
                }

                // Update stops asking for the id and name once PlayerIdentifier is non-empty.
                if (result.ResultDictionary.TryGetValue("id", out accountIdentifierStr))
                {
                    PlayerIdentifier = accountIdentifierStr;
                }
            }
            hasSentIdRequest = false;
        });
    }

    
}

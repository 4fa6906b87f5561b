/*
 * Drives the settings screen. It shows the build version and user ID, binds the music and
 * sound-effect sliders and the control-type radio group to PlayerData, and offers Facebook login,
 * purchase restore and two external pages. ViewWillAppear refreshes every widget from PlayerData,
 * subscribes to the radio group and installs the shared back handler. ViewWillDisappear undoes the
 * subscription and the back handler, then saves player data. The slider and radio callbacks write
 * straight into PlayerData, and a Facebook login response refreshes the screen again.
 */
using System;
using System.Diagnostics;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public sealed class SettingsViewController : TSViewController
{
    [SerializeField] private Slider sliderMusic;
    [SerializeField] private Slider sliderSoundFX;

    [SerializeField] private TSRadioButtonGroup radioGroupControls;

    [SerializeField] private Text textBuildVersion;
    [SerializeField] private Text textUserId;

    [SerializeField] private GameObject objectConnectToFacebook;
    [SerializeField] private GameObject objectInviteFriends;

    [SerializeField] private Button buttonRestorePurchases;

    [SerializeField] private GameObject objectBlackOverlay;

    private Action externalBackButtonAction;

    private PlayerData PlayerData => GameController.PlayerData;

    private ParsedDataSheet DataSheet => GameController.DataSheet;

    public SocialNetworkWrapper SocialNetwork => SocialNetworkWrapper.Instance;

    private void Awake()
    {
        // The translated label, upper-cased, is used as the format string, so a {0} placeholder in
        // it receives Application.version.
        var translatedBuildVersion = TSLocalization.Instance.GetTranslation("menu_settings_buildversion_txt").ToUpper();
        this.textBuildVersion.text = string.Format($"{translatedBuildVersion} ", Application.version);
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
        UpdateUserValues();
        // Subscribed after UpdateUserValues has set the initial index, and removed again in
        // ViewWillDisappear, so repeated appearances do not stack handlers.
        radioGroupControls.OnOptionSelected += OnControlsRadioButtonSelected;

        if (externalBackButtonAction == null)
        {
            // Built once so the same delegate instance can be matched when the view disappears.
            externalBackButtonAction = OnExternalBackButtonClick;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        bool isIOs = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS;

        // The restore-purchases button is only shown on iPhone and tvOS players.
        buttonRestorePurchases.gameObject.SetActive(isIOs);


    }

    public override void ViewWillDisappear(bool animated)
    {
        radioGroupControls.OnOptionSelected -= OnControlsRadioButtonSelected;
        // Clears the shared back action only if this view still owns it.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        // Saves on every exit, which also keeps the volume changes made with the sliders.
        GameController.Instance.SavePlayerData(false);
        base.ViewWillDisappear(animated);
    }

    private void OnControlsRadioButtonSelected(int option)
    {
        // Option 0 maps to Buttons and option 1 to Tilt. Any other index leaves the control type
        // unchanged but still saves.
        if (option == 0)
        {
            PlayerData.activeControlType = PlayerControlType.Buttons;
        }
        else if (option == 1)
        {
            PlayerData.activeControlType = PlayerControlType.Tilt;
        }

        GameController.Instance.SavePlayerData(false);
    }

    private void UpdateUserValues()
    {
        // Without player data, no widget is refreshed.
        if (PlayerData == null) return;

        PlayerControlType controlType = PlayerData.activeControlType;
        // Reverses the radio mapping. A control type other than Buttons or Tilt leaves the
        // selection as it was.
        switch (controlType)
        {
            case PlayerControlType.Buttons:
                radioGroupControls.SetSelectedIndex(0);
                break;
            case PlayerControlType.Tilt:
                radioGroupControls.SetSelectedIndex(1);
                break;
        }

        // The social network wrapper may be null, in which case the player counts as not logged
        // in.
        var loggedInToFacebook = SocialNetwork != null && SocialNetwork.IsLoggedInToNetwork(TSSocialNetwork.Facebook);
        if (loggedInToFacebook && string.IsNullOrEmpty(PlayerData.LoginToken))
        {
            // Player logged in via Facebook SDK but has not completed the logging in fully
            SocialNetwork.LogoutOfNetwork(TSSocialNetwork.Facebook);
        }

        // Exactly one of the two objects is visible: connect when logged out, invite when logged
        // in.
        objectConnectToFacebook.SetActive(!loggedInToFacebook);
        objectInviteFriends.SetActive(loggedInToFacebook);

        // The sliders trigger the slider-changed-callbacks if we set their value directly
        this.sliderMusic.value = PlayerData.musicVolume;
        this.sliderSoundFX.value = PlayerData.sfxVolume;

        if (SpilGames.Unity.Spil.Instance != null)
        {
            // The ID is shown only when the Spil SDK instance exists. Otherwise just the "ID: "
            // prefix is shown.
            textUserId.text = "ID: " + PlayerData.SpilUserId;
        }
        else
        {
            textUserId.text = "ID: ";
        }
    }

    private void OnExternalBackButtonClick()
    {
        NavigationController.PopViewController(true);
    }

    private void FacebookLoginResponse(bool success, string errorMessage)
    {
        // Success and error are ignored. The screen is simply rebuilt from the current login
        // state.
        UpdateUserValues();
    }

    #region UI-button-methods

    public void OnConnectWithFacebookButtonClick()
    {
        // The connectivity check comes first, so no login is attempted without a network.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // No connection
            PopupUtil.Show("error_nointernet");
            return;
        }

        SocialNetwork.LoginToNetwork(TSSocialNetwork.Facebook, FacebookLoginResponse);
    }

    public void OnInviteFriendsButtonClick()
    {
        Debug.LogWarning("Button Invite Friends not implemented");
    }

    public void OnRestorePurchasesButtonClick()
    {
        // The overlay stays up until the restore callback runs, whether or not the restore
        // succeeded.
        objectBlackOverlay.SetActive(true);
        UnityIAP.Instance.RestorePurchases(success =>
        {
            objectBlackOverlay.SetActive(false);
        });
    }

    public void OnPrivacyPolicyButtonClick()
    {
        Application.OpenURL("http://www.publisher.example/mobile-apps-privacy-policy/");
    }

    public void OnTermsOfUseButtonClick()
    {
        Application.OpenURL("http://www.publisher.example/terms-of-use/");
    }

    public void OnMusicVolumeSliderValueChanged(float value)
    {
        // Returns early when the value is unchanged, for example when UpdateUserValues sets the
        // slider to the stored value and the callback fires.
        if (this.PlayerData.musicVolume == value) return;

        this.PlayerData.musicVolume = value;
        PlayerAudioSettingApplier.UpdateAudioVolume();
    }

    public void OnSFXVolumeSliderValueChanged(float value)
    {
        if (this.PlayerData.sfxVolume == value) return;

        this.PlayerData.sfxVolume = value;
        PlayerAudioSettingApplier.UpdateAudioVolume();
    }

    #endregion
}

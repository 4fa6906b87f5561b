#region Using Declarations

using System.Collections;
using FENRIREX;
using UnityEngine;
using UnityEngine.Audio;

#endregion

/// <summary>
///  Class <see cref="PlayerAudioSettingApplier"/> handles loading audio settings from <see cref="PlayerData"/> and applying in game.
///  <para>Asset expectations : Both <see cref="AudioMixer"/>, <see cref="sfxAudioMixer"/> and <see cref="musicAudioMixer"/> should expose parameters <see cref="audio_exposed_sfx"/> and <see cref="audio_exposed_music"/>.</para>
/// </summary>
public class PlayerAudioSettingApplier : SingleSceneSingleton<PlayerAudioSettingApplier> {

    #region Private Serialized Fields

    [SerializeField]
    private AudioMixer musicAudioMixer = null;

    [SerializeField]
    private AudioMixer sfxAudioMixer = null;

    #endregion

    #region Private Const Fields

    private const string audio_exposed_music = "Music-Volume";
    private const string audio_exposed_sfx = "SFX-Volume";

    #endregion

    #region Public Methods

    /// <summary>
    /// Forces an update of the player's audio settings.
    /// </summary>
    /// <inheritdoc cref="SingleSceneSingleton{}.Instance" />
    public static void UpdateAudioVolume() {
        Instance.UpdateAudioVolumeInternal();
    }

    #endregion

    #region Private Methods

    private void UpdateAudioVolumeInternal() {
        musicAudioMixer.SetFloat(audio_exposed_music, LinearToDb(PlayerData.musicVolume));
        sfxAudioMixer.SetFloat(audio_exposed_sfx, LinearToDb(PlayerData.sfxVolume));
    }

    private static float LinearToDb(float linearVal) {
        if (linearVal == 0) {
            return -80;
        } else {
            return 20f * Mathf.Log10(linearVal);
        }
    }

    private static float DbToLinear(float dBVal) {
        return Mathf.Pow(10, dBVal / 20);
    }

    protected override void Awake() {
        TSPlayableAudioObject.onPlayAudio = OnFENRIREXPlayAudio;
        SetInstance(this);
    }

    protected override void OnDestroy() {
        TSPlayableAudioObject.onPlayAudio = null;
        base.OnDestroy();
    }

    private void OnFENRIREXPlayAudio(string audioClipName) {
        // Button hover sounds are muted
        bool muteButtonOver = true;
        if (muteButtonOver && audioClipName == "sfx_gui_buttonover") {
            return;
        }
        AudioController.Play(audioClipName);
    }

    private IEnumerator Start() {
        while (PlayerData == null) {
            yield return null;
        }
        UpdateAudioVolume();
    }

    #endregion

    #region Public Properties

    public PlayerData PlayerData {
        get {
            return GameController.PlayerData;
        }
    }

    #endregion
}

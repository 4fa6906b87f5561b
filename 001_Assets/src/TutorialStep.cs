/*
 * Registers this tutorial step with the TutorialManager under its identifier for as long as the
 * object exists. When shown, it picks the guide image that matches the character sex of the main
 * selected skin, then enables and plays the show effects. If set to, it also pauses the game until
 * the manager stops reporting the step as showing. Hide plays the hide effects, and the OK button
 * hides the step and, for some identifiers, shows a follow-up step.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep : MonoBehaviour
{
    public ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }
    public PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    [SerializeField]
    private string identifier;
    [SerializeField]
    private bool pauseGameOnShow;
    [SerializeField]
    private float minPauseGameOnShowTime;
    /// <summary>
    /// Set true when a show starts with a nonzero minPauseGameOnShowTime, and false once that
    /// minimum pause has passed or the routine ends.
    /// </summary>
    public bool BlockStepHiding { get; private set; }

    [SerializeField]
    private List<TSEffectsGroup> inEffects = new List<TSEffectsGroup>();
    [SerializeField]
    private List<TSEffectsGroup> outEffects = new List<TSEffectsGroup>();
    [SerializeField]
    private GameObject FemaleImage;
    [SerializeField]
    private GameObject MaleImage;

    /// <summary>
    /// If no manager instance exists yet, the step is never registered.
    /// </summary>
    private void Awake()
    {
        this.BlockStepHiding = false;
        if (Singleton<TutorialManager>.Instance != null)
            Singleton<TutorialManager>.Instance.AddStep(identifier, this);
    }

    private void OnDestroy()
    {
        if (Singleton<TutorialManager>.Instance != null)
            Singleton<TutorialManager>.Instance.RemoveStep(identifier);
    }

    public IEnumerator ShowRoutine()
    {
        DataCharacter.Sex characterSex = this.DataSheet.Characters.GetCharacterById((string)this.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier).sex;
        // The Unity object test skips images that are unassigned or destroyed, and only the image
        // matching the sex stays active.
        if ((bool)this.FemaleImage)
            this.FemaleImage.SetActive(characterSex == DataCharacter.Sex.Female);
        if ((bool)this.MaleImage)
            this.MaleImage.SetActive(characterSex == DataCharacter.Sex.Male);
        for (int index = 0; index < this.inEffects.Count; ++index)
            this.inEffects[index].gameObject.SetActive(true);
        if (this.minPauseGameOnShowTime != 0.0)
            this.BlockStepHiding = true;
        yield return null;
        for (int index = 0; index < this.inEffects.Count; ++index)
            this.inEffects[index].Play(true);
        if (this.pauseGameOnShow)
        {
            SingleSceneSingleton<LevelManager>.Instance.StopGame(GameState.Paused);
            // Play stops with a zero time scale, so the minimum pause below has to use a real-time
            // wait.
            Time.timeScale = 0.0f;
            if (this.identifier == "step_4")
                SingleSceneSingleton<LevelManager>.Instance.gameHUDViewController.ShowRotateButtons();
            else if (this.identifier == "step_14")
                SingleSceneSingleton<LevelManager>.Instance.gameHUDViewController.SelectPowerup();
            if (this.minPauseGameOnShowTime != 0.0)
                yield return CoroutineUtil.WaitForSecondsRealtime(this.minPauseGameOnShowTime);
            this.BlockStepHiding = false;
            // The check runs every frame until the manager reports the step hidden, for example
            // after OkButtonPressed calls HideStep.
            while (Singleton<TutorialManager>.Instance.IsShowing(this.identifier))
                yield return null;
            SingleSceneSingleton<LevelManager>.Instance.StartGame(false);
        }
        // This also clears the flag when the step shows without pausing.
        this.BlockStepHiding = false;
    }

    public void Hide()
    {
        for (int index = 0; index < this.outEffects.Count; ++index)
            this.outEffects[index].Play(true);
    }

    public void OkButtonPressed()
    {
        Singleton<TutorialManager>.Instance.HideStep(identifier);
        // Step_7 goes on to step_8 with 8, and step_9 goes on to step_11 with 11.
        if (this.identifier == "step_7")
            Singleton<TutorialManager>.Instance.ShowStep("step_8", 8);
        else if (this.identifier == "step_9")
            Singleton<TutorialManager>.Instance.ShowStep("step_11", 11);
    }
}

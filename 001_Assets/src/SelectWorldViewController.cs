/*
 * Lets the player pick a world, either to start the level editor from the menu or to swap the
 * background scene while already in the editor. SetValues picks the mode and should be called
 * before the player can click a world, since OnWorldClicked branches on that mode. On appear, the
 * view installs its own back handler in the shared PlayerStatsViewController.CurrentBackAction,
 * and on disappear it removes that handler again. Swapping a background runs as a coroutine. It
 * covers the screen with a switch panel, unloads the old background scene, additively loads the
 * new one, frees unused assets and then uncovers the screen.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectWorldViewController : TSViewController
{
    public enum SelectWorldType
    {
        Menu_Create,
        Level_Editor
    }

    /// <summary>
    /// Created once and reused, so ViewWillDisappear can compare it by reference against the shared
    /// back action.
    /// </summary>
    private System.Action externalBackButtonAction;

    /// <summary>
    /// Stays Menu_Create, the enum default, until SetValues is called.
    /// </summary>
    private SelectWorldType selectWorldType;

    [Header("GameObject")]
    [SerializeField] GameObject backButton;
    [SerializeField] GameObject switchPanel;
    [SerializeField] GameObject world3;

    [Header("Effects")]
    [SerializeField] private List<TSEffectsGroup> backgroundInEffects = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> backgroundOutEffects = new List<TSEffectsGroup>();

    private PlayerData PlayerData => GameController.PlayerData;

    private ParsedDataSheet DataSheet => GameController.DataSheet;

    public void SetValues(SelectWorldType selectWorldType)
    {
        this.selectWorldType = selectWorldType;

        // The back button is only shown in the editor mode.
        if (this.selectWorldType == SelectWorldType.Level_Editor)
        {
            backButton.SetActive(true);
        }
        else
        {
            backButton.SetActive(false);
        }
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
        // Creating the delegate only once keeps the same instance across appearances, so the
        // equality check on disappear matches.
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = OnExternalBackButtonClick;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        CheckToUnlockLevel3();
    }

    public override void ViewWillDisappear(bool animated)
    {
        // Clears the shared back action only if it still points to this view, so a handler that
        // another view installed later is left alone.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }
        base.ViewWillDisappear(animated);
    }

    private void CheckToUnlockLevel3()
    {
        // The setting holds a level number as text. If it is missing or not a number, TryParse
        // leaves index at 0.
        var level = DataSheet.Settings.Get("world3_unlocked_after_level");
        int index = 0;
        int.TryParse(level, out index);

        if (world3 != null)
        {
            world3.SetActive(PlayerData.WorldmapUnlocks.GetIsUnlocked(index));
        }
    }

    private void OnExternalBackButtonClick()
    {
        NavigationController.PopViewController(true);
    }

    public void OnWorldClicked(int worldIndex)
    {
        // Keeps the previous world so the editor branch can tell which background scene to unload.
        int oldWorld = (int)PlayerData.selectedWorldIndex;
        PlayerData.selectedWorldIndex = worldIndex;

        switch (selectWorldType)
        {
            case SelectWorldType.Menu_Create:
                LoadLevelEditor();
                break;
            case SelectWorldType.Level_Editor:
                ReloadBackground(oldWorld, (int)PlayerData.selectedWorldIndex);
                break;
        }
    }

    private void LoadLevelEditor()
    {
        GameController.Instance.InitializeUserCreatedGameMode();
        GameController.Instance.LoadGameEditorScene(null, true, true, false);
    }

    private void ReloadBackground(int oldWorld, int newWorld)
    {
        // Clicking the world that is already selected does nothing, so the scene is not reloaded.
        if (oldWorld == newWorld) return;

        StartCoroutine(ReloadBackgroundRoutine(oldWorld, newWorld));
    }

    private IEnumerator ReloadBackgroundRoutine(int oldWorld, int newWorld)
    {
        // The panel covers the screen while scenes change. The one-frame yield lets it become
        // active before the in-effects start.
        switchPanel.SetActive(true);
        yield return null;

        // Play the animations 
        foreach (var e in backgroundInEffects)
        {
            e.Play();
        }

        yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);

        // Reset the old world to the first world if there was no previous world
        if (oldWorld == 0)
        {
            oldWorld = 1;
        }

        // For example, a move from world 0 to world 2 on a low-end device unloads
        // "GameBackground_World_1_lowend" and loads "GameBackground_World_2_lowend".
        string oldScene = $"GameBackground_World_{oldWorld}";
        string newScene = $"GameBackground_World_{newWorld}";

        if (GameController.IsLowEndDevice)
        {
            oldScene += "_lowend";
            newScene += "_lowend";
        }

        bool isWaitingForSceneUnload = true;
        // The unload must finish before the load starts. The callback clears the flag, and the
        // loop polls it once per frame.
        TSSceneManager.UnloadScene(oldScene, true, () => { isWaitingForSceneUnload = false; });

        while (isWaitingForSceneUnload)
        {
            yield return null;
        }

        bool isWaitingForSceneLoad = true;
        // Additive mode keeps the scenes that are already loaded and adds only the new background.
        TSSceneManager.LoadScene(newScene, true, LoadSceneMode.Additive, () => { isWaitingForSceneLoad = false; });

        while (isWaitingForSceneLoad)
        {
            yield return null;
        }

        yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);
        // Runs after the new scene is in, so assets left unused by the old background can be
        // released before the panel is lifted.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);

        foreach (var e in backgroundOutEffects)
        {
            e.Play();
        }

        yield return CoroutineUtil.WaitForSecondsRealtime(0.3f);
        switchPanel.SetActive(false);
    }
}

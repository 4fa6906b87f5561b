// What the multiplayer screen needs wired: the lobby under the menu's navigation with the selection
// screen it goes on to, the main menu's multiplayer button (shown only when unlocked), and the chest
// screen that follows the multiplayer results in the endless race scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneKit;
using Object = UnityEngine.Object;

public static class MultiplayerWiring
{
    public static void Register()
    {
        MenuScenes.MainMenuBuilt += (navigation, mainMenu) =>
        {
            var lobby = mainMenu.Get<MultiplayerViewController>("multiplayerViewController");
            lobby.name = "MultiplayerViewController";
            lobby.transform.SetParent(navigation.transform, false);
            // The lobby goes on to the selection screen, shown beside the menu rather than inside it.
            var selection = mainMenu.Get<SelectionViewController>("selectionViewController");
            selection.transform.SetParent(navigation.transform, false);
            lobby.Set("selectionViewController", selection);
            var unlocked = mainMenu.Get<GameObject>("objectButtonMultiplayerUnlocked");
            unlocked.name = "ButtonMultiplayer";
            unlocked.AddComponent<Button>().onClick.AddListener(mainMenu.OnMultiplayerModeButtonClick);
        };
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// The results' chest screen is pushed on the race's navigation, so it stands beside the results;
    /// the offer popups the results show are the multiplayer results' own.
    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        var hud = scene.name == "GameEndless" ? Object.FindObjectOfType<GameHUDViewController>() : null;
        if (hud == null)
        {
            return;
        }
        var results = hud.Get<ResultsViewController>("resultsMultiplayerViewController");
        var chest = results.Get<ChestResultViewController>("chestResultsViewController");
        if (UnderResults(chest))
        {
            chest.transform.SetParent(hud.transform.parent, false);
        }
        foreach (string popup in new[] { "iapPackPopupPanel", "iapStoreitemPopupPanel" })
        {
            var view = results.Get<Component>(popup);
            if (UnderResults(view))
            {
                view.transform.SetParent(results.transform, false);
            }
        }
    }

    /// A placeholder the scene made under the first results screen that asked for it.
    static bool UnderResults(Component view)
    {
        return view != null && view.transform.parent != null && view.transform.parent.GetComponent<ResultsViewController>() != null;
    }
}

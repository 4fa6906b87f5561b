// What the multiplayer screen needs wired: the lobby under the menu's navigation with the selection
// screen it goes on to, and the main menu's multiplayer button (shown only when unlocked).
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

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
    }
}

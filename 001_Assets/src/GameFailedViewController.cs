using FENRIREX;
using UnityEngine;

/// <summary>
/// Game over screen shown when the player falls or hits his head while lives remain:
/// retry from the last checkpoint, or go back to the menu.
/// </summary>
public sealed class GameFailedViewController : TSViewController {
	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private GameController GameController { get { return Singleton<GameController>.Instance; } }

	public void OnRetryButtonClick() {
		if (SingleSceneSingleton<LevelManager>.Instance != null && NavigationController != null) {
			SingleSceneSingleton<LevelManager>.Instance.ResetGame(false, false);
			NavigationController.PopViewController(true);
		}
	}

	public void OnMenuButtonClick() {
		if (GameController.GameMode == GameMode.Normal) {
			PlayerData.navigateToToken = NavigateToType.Worldmap;
		} else if (GameController.GameMode == GameMode.UserCreated) {
			PlayerData.navigateToToken = PlayerData.userCreatedSource;
		} else {
			PlayerData.navigateToToken = NavigateToType.None;
		}
		Singleton<GameController>.Instance.LoadMainMenuScene(false, true, true);
	}

	public override void Back() {
		OnMenuButtonClick();
	}
}

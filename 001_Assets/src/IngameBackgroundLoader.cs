/*
 * Waits until the game controller has its data sheet and player data, then picks a background
 * world and loads its scene unless a scene of that name is already open. A stored world selection
 * of 0 becomes world 1 in the editor scenes, or else a random unlocked world, and is saved back.
 * An optional initializer is told to wait before the load and is released in the load callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IngameBackgroundLoader : MonoBehaviour 
{
	#region SerializedFields

	[SerializeField]
	SceneInitializer sceneInitializer;

	[SerializeField]
	LoadSceneMode LoadSceneMode;

	[SerializeField]
	string startingSceneName;

	[SerializeField]
	bool onlyWhenStartingFromCurrentScene;

	#endregion

	string sceneToLoad;

	[Tooltip("World to load by default, if set to 0 will pick random world.")]
	[SerializeField]
	int DefaultWorldIndex = 1;

	[SerializeField]
	bool LoadAsync = true;

	int availableWorlds = 3;

	ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	PlayerData PlayerData { get { return GameController.PlayerData; } }

	IEnumerator Start()
	{
		// Initialize reads both values, so this check runs again each frame until both exist.
		while (DataSheet == null || PlayerData == null)
		{
			yield return null;
		}

		Initialize();
	}

	void Initialize()
	{
		//Check if World3 is locked
		string world3UnlockedAtLevel = DataSheet.Settings.Get("world3_unlocked_after_level");
		int level;
		// If the setting does not parse, level stays 0.
		int.TryParse(world3UnlockedAtLevel, out level);
		bool level20Unlocked = PlayerData.WorldmapUnlocks.GetIsUnlocked(level);
		availableWorlds = level20Unlocked ? 3 : 2;

		int worldIndex = DefaultWorldIndex;
		if(GameController.PlayerData != null)
		{
			worldIndex = GameController.PlayerData.selectedWorldIndex;
		}

		if (worldIndex == 0)
		{
			if(gameObject.scene.name == "LevelEditor" || gameObject.scene.name == "GameUserCreated")
			{
				worldIndex = 1;
			}
			else
			{
				// The upper bound is exclusive, so with two worlds unlocked this gives 1 or 2.
				worldIndex = Random.Range (1, availableWorlds+1);
			}
			if(GameController.PlayerData != null) GameController.PlayerData.selectedWorldIndex = worldIndex;
		}

		sceneToLoad = "GameBackground_World_" + worldIndex;

		if (GameController.IsLowEndDevice)
		{
			// For example, world 2 on a low-end device loads "GameBackground_World_2_lowend".
			sceneToLoad += "_lowend";
		}

		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			if (SceneManager.GetSceneAt(i).name == this.sceneToLoad)
			{
				return;
			}
		}

		if (this.onlyWhenStartingFromCurrentScene)
		{
			if (!LoadSceneLoader.IsLoadingFromOtherScene && TSSceneManager.IsActiveScene(this.startingSceneName))
			{
				LoadScene();
			}
		}
		else
		{
			LoadScene();
		}
	}

	void LoadScene()
	{
		if (sceneInitializer != null)
		{
			// This key must match the one passed to Complete in OnSceneLoaded.
			sceneInitializer.WaitForCompletion(name + sceneToLoad);
		}
		TSSceneManager.LoadScene(sceneToLoad, LoadAsync, LoadSceneMode, OnSceneLoaded);
	}

	void OnSceneLoaded()
	{
		if (sceneInitializer != null)
		{
			sceneInitializer.Complete(name + sceneToLoad);
		}
	}
}

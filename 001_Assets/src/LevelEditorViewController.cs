/*
 * Drives the level editor screen: a per-frame piece counter, delete-key handling, and buttons for
 * saving, clearing, play testing, world selection and returning to the main menu. It works through
 * the scene's TrackManager and LevelManager singletons. Leaving the view starts the game unless
 * the exit was a push to world selection.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;

public sealed class LevelEditorViewController : TSViewController 
{
	public GameObject[] TutorialObjects;
	public Camera EditorCamera;

	public LevelEditorInput InputArea;
	public ScrollRect ScrollRect;
	public Manipulator Manipulator;
	public LevelEditorTableViewCell ActiveCell;
	public GameObject DeleteButton;

	[SerializeField] private Text textAmountLeftValue;
	[SerializeField] private SelectWorldViewController selectWorldViewController;

	private bool isLoadingMainMenu;
	private bool isShowingWorldSelect;

	/// <summary>
	/// -1 never matches a real count, so the first Update always writes the counter text.
	/// </summary>
	private int previousPiecesLeft = -1;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	/// <summary>
	/// Tutorial overlays start visible whenever this object is created; the overlay click hides
	/// them all.
	/// </summary>
	void Awake()
	{	
		for (int i = 0; i < TutorialObjects.Length; ++i)
		{
			TutorialObjects[i].SetActive(true);
		}
	}

	public override void ViewWillAppear (bool animated)
	{
		base.ViewWillAppear (animated);

		// Cleared on each appear so that only a push to world select, which sets it, stops
		// ViewDidDisappear from starting the game.
		isShowingWorldSelect = false;

		if (SingleSceneSingleton<LevelManager>.Instance != null)
		{
			// Switches the main camera to the editor camera with no blend time.
			SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(EditorCamera, 0f, MainCamera.Blender.FadeCurve.Smooth);
		}
	}

	public override void ViewDidDisappear (bool animated)
	{
		if (isShowingWorldSelect == false)
		{
			SingleSceneSingleton<LevelManager>.Instance.StartGame(false);
		}

		base.ViewDidDisappear (animated);
	}

	void Update()
	{
		// Skips key input and counter updates while a scene load is in progress.
		if (LoadSceneLoader.IsLoading == true)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Delete))
		{           
			OnDeletePieceButtonClick();          
		}


		if (SingleSceneSingleton<TrackManager>.Instance == null)
		{
			return;
		}

        // Shows blocks used against the data sheet's maxPieces, for example "12 / 50". The text is
        // rewritten only when the count changes.
        int pieceLeft = SingleSceneSingleton<TrackManager>.Instance.GetTotalBlocksUsed();
        int max = (int)DataSheet.UCLevelBounds.maxPieces;

		if (previousPiecesLeft != pieceLeft)
		{
			previousPiecesLeft = pieceLeft;

			textAmountLeftValue.text = string.Format("{0} / {1}", pieceLeft, max);
		}
	}

	public void OnBackButtonClick()
	{
		// Repeated back presses are ignored once a main menu load has begun. The token makes the
		// main menu reopen on the create tab.
		if (isLoadingMainMenu == true)
		{
			return;
		}

		GameController.PlayerData.navigateToToken = NavigateToType.LevelCreator_Create;
		
		Singleton<GameController>.Instance.LoadMainMenuScene(false, true, false);

		isLoadingMainMenu = true;
	}

	public void OnPlayTestButtonClick()
	{
		//force update the colliders just in case they aren't yet.
		ExtensionMethods.RaycastHitExtension.ClearMeshCache();
		SingleSceneSingleton<TrackManager>.Instance.trackContainers[0].RecalculateBounds();

		// Saves, then pops this view, whose ViewDidDisappear starts the game for the play test.
		SingleSceneSingleton<TrackManager>.Instance.Save();

		if (NavigationController != null && NavigationController.IsInTransition == false)
		{
			NavigationController.PopViewController(true);
		}
	}

	public void OnSaveLevelButtonClick()
	{
		SingleSceneSingleton<TrackManager>.Instance.Save();

		PopupUtil.Show("PopupLevelSaved", true, null);
	}

	public void OnWorldSelectButtonClick()
	{
		if (NavigationController != null && NavigationController.IsInTransition == false)
		{
			isShowingWorldSelect = true;

			this.selectWorldViewController.SetValues(SelectWorldViewController.SelectWorldType.Level_Editor);
			NavigationController.PushViewController(selectWorldViewController, true);
		}
	}

	public void OnClearLevelButtonClick()
	{
		SingleSceneSingleton<TrackManager>.Instance.Clear();
	}

	public void OnDeletePieceButtonClick()
	{
		// Deletion goes through TrackManager only if one exists, but the delete button is hidden
		// either way.
		if (SingleSceneSingleton<TrackManager>.Exists)
		{
			SingleSceneSingleton<TrackManager>.Instance.Delete();
		}
		if(DeleteButton != null)
		{
			DeleteButton.SetActive(false);
		}
	}

	public void OnTutorialOverlayClick()
	{
		for (int i = 0; i < TutorialObjects.Length; ++i)
		{
			TutorialObjects[i].SetActive(false);
		}
	}

	/// <summary>
	/// Sends generic back navigation through the main menu load, so it gets the same single-load
	/// guard.
	/// </summary>
	public override void Back()
	{
		OnBackButtonClick();
	}
}

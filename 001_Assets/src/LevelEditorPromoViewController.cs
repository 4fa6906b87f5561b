/*
 * Shows a promo image for the level editor, loaded through ResourceLoader when the view appears
 * and released when it disappears or is destroyed. Play leaves the promo and opens the editor
 * scene on a new track with no name; No Thanks only leaves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;

public sealed class LevelEditorPromoViewController : TSViewController 
{
	[SerializeField] private RawImage imageLevelEditorPromo;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	/// <summary>
	/// Set by a successful load callback and cleared by UnloadImage, so it guards against loading
	/// twice or unloading nothing.
	/// </summary>
	private Texture2D loadedImage;


	public override void ViewWillAppear (bool animated)
	{
		base.ViewWillAppear (animated);

		if (loadedImage == null)
		{
			LoadImage();
		}
	}

	public override void ViewDidDisappear (bool animated)
	{
		if (loadedImage != null)
		{
			UnloadImage();
		}

		base.ViewDidDisappear (animated);
	}

	void OnDestroy()
	{
		if (loadedImage != null)
		{
			UnloadImage();
		}
	}

	void LoadImage()
	{
		// Releases any previous texture first; the image is assigned only when the callback
		// delivers a non-null object.
		UnloadImage();
		
		Singleton<ResourceLoader>.Instance.Load("GUI/level_editor_image", OnImageLoaded);
	}

	void OnImageLoaded(UnityEngine.Object loadedObj)
	{
		if (loadedObj != null)
		{
			// The as cast yields null if the object isn't a Texture2D, which leaves the image with
			// no texture.
			loadedImage = loadedObj as Texture2D;
			
			imageLevelEditorPromo.texture = loadedImage;
		}
	}

	void UnloadImage()
	{
		if (loadedImage != null)
		{
			// Unloads the texture asset and clears the field, then tells ResourceLoader to drop
			// its entry for the same path.
			Resources.UnloadAsset(loadedImage);
			loadedImage = null;
			
			Singleton<ResourceLoader>.Instance.Unload("GUI/level_editor_image", false);
		}
	}

	public void OnPlayClicked()
	{
		if (NavigationController == null ||
			NavigationController.IsInTransition == true)
		{
			return;
		}

		// Leaves the promo first, then clears the selected track and marks the create tab as the
		// source before loading the editor scene.
		Back();

		PlayerData.selectedLocalTrackName = null;
		PlayerData.userCreatedSource = NavigateToType.LevelCreator_Create;

		Singleton<GameController>.Instance.LoadGameEditorScene(null, true, true, false);
	}

	public void OnNoThanksClicked()
	{
		if (NavigationController == null ||
			NavigationController.IsInTransition == true)
		{
			return;
		}

		Back();
	}
}

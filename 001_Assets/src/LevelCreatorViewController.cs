/*
 * Hosts the level creator's four tabs and routes tab bar selections to the matching screen by
 * replacing the current one on the navigation stack. While visible, it subscribes to the shared
 * tab bar and installs its own back action on PlayerStatsViewController, and it undoes both when
 * it disappears. A pending navigation token in PlayerData can send it straight on to character or
 * ride selection. Public methods let child screens continue to ride or world selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;

public class LevelCreatorViewController : TSViewController
{
	/// <summary>
	/// The values double as tab bar indices, so their order must match the tab bar's buttons;
	/// ViewWillAppear selects a tab by casting this value.
	/// </summary>
	public enum LevelCreatorType : int
	{
		TopRated = 0,
		New,
		Download,
		Create
	}
	
	/// <summary>
	/// Set per instance to say which tab this screen represents.
	/// </summary>
	[SerializeField]
	public LevelCreatorType levelCreatorType;

	[SerializeField] private List<GameObject> controllerTableIcons = new List<GameObject>();
    [SerializeField] private TSViewController levelCreatorTopRatedViewController;
    [SerializeField] private TSViewController levelCreatorNewViewController;
	[SerializeField] private TSViewController levelCreatorDownloadViewController;
	[SerializeField] private TSViewController levelCreatorCreateViewController;
	[SerializeField] private SelectionViewController selectionViewController;
	[SerializeField] private SelectWorldViewController selectWorldViewController;
	[SerializeField] private TabBarMenuHandler tabBarMenuHandler;

	/// <summary>
	/// True unless a tab switch is under way, so ViewWillDisappear hides the tab bar only when
	/// leaving the creator entirely, not when moving between its tabs.
	/// </summary>
	private bool transitioningOutOfCreator = false;
	/// <summary>
	/// Created once and reused, so the back action installed on appear is the one compared against
	/// on disappear.
	/// </summary>
	private Action externalBackButtonAction = null;

	private LCTopRatedTableViewHandler topRatedTableViewHandler;
	private LCNewTableViewHandler newTableViewHandler;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	void Awake()
	{	
		topRatedTableViewHandler = GetComponent<LCTopRatedTableViewHandler>();
		newTableViewHandler = GetComponent<LCNewTableViewHandler>();
	}

	public override void ViewWillAppear (bool animated)
	{
		base.ViewWillAppear (animated);
		
		// Hides every tab icon each time the view appears.
		for (int i = 0; i < controllerTableIcons.Count; ++i)
		{
			controllerTableIcons[i].SetActive(false);
		}
		UpdateUserValues();

		// Reset on each appear; only a tab switch clears it.
		transitioningOutOfCreator = true;
		tabBarMenuHandler.gameObject.SetActive(true);
		tabBarMenuHandler.onTabBarSelectionChanged += TabBarMenuHandler_onTabBarSelectionChanged;
		// The handler ignores an index equal to this screen's own type, so selecting it here
		// triggers no navigation.
		tabBarMenuHandler.Select((int)levelCreatorType);
		if(externalBackButtonAction == null)
		{
			externalBackButtonAction = OnExternalBackButtonClick;
		}
		// Routes the stats bar's back button to pop this screen.
		PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;
	}

	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);
		// Consumes the token before pushing so coming back here doesn't repeat the jump. The
		// Create tab tests the level, while the other tabs race it.
		if (this.PlayerData.navigateToTokenTwo == NavigateToType.Select_Character)
		{
			this.PlayerData.navigateToTokenTwo = NavigateToType.None;

			LevelSelectionType type =(levelCreatorType != LevelCreatorType.Create?LevelSelectionType.LevelCreatorRace:LevelSelectionType.LevelCreatorTest);
			selectionViewController.SetSelection(type, SelectionViewController.SelectionType.Character);
			NavigationController.PushViewController(selectionViewController, false);

			{ // force the canvas group fully visible
				var cg = this.GetComponent<CanvasGroup>();
				if ((cg != null))
				{
					cg.alpha = 1f;
				}
			}
		}
		else if (this.PlayerData.navigateToTokenTwo == NavigateToType.Select_Ride)
		{
			this.PlayerData.navigateToTokenTwo = NavigateToType.None;
			
			LevelSelectionType type = (levelCreatorType != LevelCreatorType.Create?LevelSelectionType.LevelCreatorRace:LevelSelectionType.LevelCreatorTest);
			selectionViewController.SetSelection(type, SelectionViewController.SelectionType.Ride);
			NavigationController.PushViewController(selectionViewController, false);

			{ // force the canvas group fully visible
				var cg = this.GetComponent<CanvasGroup>();
				if ((cg != null))
				{
					cg.alpha = 1f;
				}
			}
		}
	}

	/// <summary>
	/// Ignores the selection when this view isn't on a navigation stack or the chosen tab is
	/// already shown. Otherwise it clears transitioningOutOfCreator so the tab bar stays visible,
	/// then swaps in the chosen tab's controller; for example, index 2 maps to Download.
	/// </summary>
	void TabBarMenuHandler_onTabBarSelectionChanged (int index)
	{
		if(this.NavigationController == null)
		{
			return;
		}
		LevelCreatorType newMenuType = (LevelCreatorType)index;
		if(newMenuType == levelCreatorType)
		{
			return;
		}
		transitioningOutOfCreator = false;
		switch (newMenuType)
		{
		case LevelCreatorType.TopRated:
		{
			NavigationController.PopAndPushViewController(
				levelCreatorTopRatedViewController,
				true
			);
			break;		
		}
		case LevelCreatorType.New:
		{
			NavigationController.PopAndPushViewController(
				levelCreatorNewViewController,
				true
				);
			break;		
		}
		case LevelCreatorType.Download:
		{
			NavigationController.PopAndPushViewController(
				levelCreatorDownloadViewController,
				true
				);
			break;		
		}
		case LevelCreatorType.Create:
		{
			NavigationController.PopAndPushViewController(
				levelCreatorCreateViewController,
				true
				);
			break;		
		}
		}
	}

	public override void ViewWillDisappear(bool animated)
	{
		if(transitioningOutOfCreator)
		{
			tabBarMenuHandler.gameObject.SetActive(false);
		}
		// Unsubscribes on every disappear so the next appear's subscription doesn't stack on top
		// of an old one.
		tabBarMenuHandler.onTabBarSelectionChanged -= TabBarMenuHandler_onTabBarSelectionChanged;
		
		// Clears the back action only if it is still this screen's, leaving one installed by
		// another screen in place.
		if(PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
		{
			PlayerStatsViewController.CurrentBackAction = null;
		}

		// Both table handlers are optional components looked up in Awake; each one present is told
		// the view is going.
		if(topRatedTableViewHandler != null)
		{
			topRatedTableViewHandler.OnViewWillDisappear();
		}

		if(newTableViewHandler != null)
		{
			newTableViewHandler.OnViewWillDisappear();
		}

		base.ViewWillDisappear (animated);
	}

	void UpdateUserValues ()
	{
	}

	public void ContinueToRideSelect(LevelSelectionType type)
	{
		// The world index is set from the chosen local track even when the push is skipped because
		// the view is off the stack or mid-transition.
		PlayerData.selectedWorldIndex = Track.GetWorldIndexForLocalTrack(PlayerData.selectedLocalTrackName);

		if (NavigationController != null && !NavigationController.IsInTransition)
		{
			selectionViewController.SetSelection(type, SelectionViewController.SelectionType.Ride);
			NavigationController.PushViewController(selectionViewController, true);
		}
	}

	public void ContinueToWorldSelect()
	{
		if (NavigationController != null && !NavigationController.IsInTransition)
		{
			NavigationController.PushViewController(selectWorldViewController, true);
		}
	}

	void OnExternalBackButtonClick()
	{
		NavigationController.PopViewController(true);
	}
}

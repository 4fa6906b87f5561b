/*
 * Runs the character-choice step of the tutorial. Start loads two character assets. The first
 * appearance shows step 1. Pressing the male or female button hides step 1, shows step 2 and the
 * Continue button once, then previews and saves the chosen character. Continue sets the tutorial
 * level and world and loads the game scene. Button presses are debounced by a 0.1-second real-time
 * input block, which Continue makes permanent so the scene load cannot start twice. Back does
 * nothing.
 */
using System.Collections;
using FENRIREX;
using UnityEngine;

public sealed class TutorialViewController : TSViewController
{
	/// <summary>
	/// Used both as a resource path suffix and as a data-sheet key. PreviewSkin treats any
	/// identifier other than this one as the female character.
	/// </summary>
	[SerializeField]
	private string maleCharacterIdentifier = string.Empty;

	[SerializeField]
	private string femaleCharacterIdentifier = string.Empty;

	/// <summary>
	/// Written into PlayerData when Continue is pressed.
	/// </summary>
	[SerializeField]
	private int tutorialLevelIndex = 1;

	[SerializeField]
	private int tutorialWorldIndex = 1;

	[SerializeField]
	private GameObject buttonContinue;

	/// <summary>
	/// Null until the first preview; SelectCharacter saves whatever PreviewSkin last stored here
	/// and in currentViewingSkinGroup.
	/// </summary>
	private string currentViewingSkinIdentifier;

	private int currentViewingSkinGroup;

	/// <summary>
	/// Stays null until the asynchronous load calls OnMaleLoaded.
	/// </summary>
	private CharacterScriptable loadedMale;

	private CharacterScriptable loadedFemale;

	private bool didShowStep1;

	private bool didShowStep2;

	private bool inputBlocked;

	/// <summary>
	/// Kept so that Continue can stop the pending unblock and leave input blocked.
	/// </summary>
	private Coroutine restoreInputRoutine;

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	private void Start()
	{
		Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + maleCharacterIdentifier, OnMaleLoaded);
		Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + femaleCharacterIdentifier, OnFemaleLoaded);
		GameController.PlayerData.Packs.showPackForReturningPlayer = false;
	}

	private void OnDestroy()
	{
		// Releases the two assets loaded in Start, and is skipped if the loader instance is
		// already gone.
		if (!(Singleton<ResourceLoader>.Instance == null))
		{
			Singleton<ResourceLoader>.Instance.Unload("Player/Characters/" + maleCharacterIdentifier, false);
			Singleton<ResourceLoader>.Instance.Unload("Player/Characters/" + femaleCharacterIdentifier, false);
		}
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		// Clearing this flag lets UnityIAP.InitializeRoutine create its product manager when it
		// runs again.
		TutorialManager.ShouldPlayTutorial = false;
		// Step 1 is shown only once for each controller instance.
		if (!didShowStep1)
		{
			didShowStep1 = true;
			Singleton<TutorialManager>.Instance.ShowStep("step_1", 1);
		}
	}

	private void OnMaleLoaded(Object obj)
	{
		// The "as" cast yields null if the asset is not a CharacterScriptable.
		loadedMale = obj as CharacterScriptable;
	}

	private void OnFemaleLoaded(Object obj)
	{
		loadedFemale = obj as CharacterScriptable;
	}

	/// <summary>
	/// Must follow PreviewSkin, because it uses the group and identifier that PreviewSkin stored.
	/// </summary>
	private void SelectCharacter()
	{
		PlayerData.CharacterSkinSelections.SaveSkinSelection(currentViewingSkinGroup, currentViewingSkinIdentifier);
		PlayerData.CharacterSkinSelections.SelectSkin(currentViewingSkinGroup, currentViewingSkinIdentifier);
	}

	private void PreviewSkin(string identifier)
	{
		// Selecting the already previewed character skips reinitializing the player model.
		if (currentViewingSkinIdentifier != null && currentViewingSkinIdentifier.Equals(identifier))
		{
			return;
		}
		if (identifier == maleCharacterIdentifier)
		{
			Player.PlayerReference.InitializeCharacter(loadedMale);
		}
		else
		{
			Player.PlayerReference.InitializeCharacter(loadedFemale);
		}
		DataCharacter characterById = DataSheet.Characters.GetCharacterById(identifier);
		currentViewingSkinGroup = (int)characterById.group;
		currentViewingSkinIdentifier = identifier;
	}

	private IEnumerator RestoreInputRoutine()
	{
		// Real-time waiting keeps the unblock working even when the time scale is zero.
		yield return CoroutineUtil.WaitForSecondsRealtime(0.1f);
		inputBlocked = false;
	}

	public void OnMaleButtonClick()
	{
		if (!inputBlocked)
		{
			inputBlocked = true;
			restoreInputRoutine = StartCoroutine(RestoreInputRoutine());
			Singleton<TutorialManager>.Instance.HideStep("step_1");
			if (!didShowStep2)
			{
				didShowStep2 = true;
				Singleton<TutorialManager>.Instance.ShowStep("step_2", 2);
				buttonContinue.SetActive(true);
			}
			PreviewSkin(maleCharacterIdentifier);
			SelectCharacter();
		}
	}

	public void OnFemaleButtonClick()
	{
		if (!inputBlocked)
		{
			inputBlocked = true;
			restoreInputRoutine = StartCoroutine(RestoreInputRoutine());
			Singleton<TutorialManager>.Instance.HideStep("step_1");
			if (!didShowStep2)
			{
				didShowStep2 = true;
				Singleton<TutorialManager>.Instance.ShowStep("step_2", 2);
				buttonContinue.SetActive(true);
			}
			PreviewSkin(femaleCharacterIdentifier);
			SelectCharacter();
		}
	}

	public void OnContinueButtonClick()
	{
		if (!inputBlocked)
		{
			inputBlocked = true;
			// Stopping the routine keeps inputBlocked true, so every button stays inert while the
			// game scene loads.
			if (restoreInputRoutine != null)
			{
				StopCoroutine(restoreInputRoutine);
				restoreInputRoutine = null;
			}
			inputBlocked = true;
			Singleton<TutorialManager>.Instance.HideStep("step_2");
			PlayerData.selectedLevelIndex = tutorialLevelIndex;
			PlayerData.selectedWorldIndex = tutorialWorldIndex;
			Singleton<GameController>.Instance.LoadGameScene(true, true);
		}
	}

	public override void Back()
	{
	}
}

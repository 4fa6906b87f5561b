/*
 * Shows a popup that lets the player try out a ride or a character, paid for either with diamonds
 * or by watching a rewarded video. ShowRide or ShowCharacter stores the identifier and two
 * callbacks, then sets up the image, the visible buy button and the stat rows. The
 * hasRideIdentifier flag they set decides the ride or character branch in every later step, so one
 * of them must run before any button handler. Either successful payment path invokes the stored
 * success callback, and closing invokes the close callback; none of the handlers hides the popup
 * itself.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using SpilGames.Unity.Base.SDK;
using UnityEngine;
using UnityEngine.UI;

public class TryOutRecommandedRideOrCharacterPopup : BoostView
{
	[Header("Texts")]
	[SerializeField]
	private Text subTitleText;

	[SerializeField]
	private Text diamondsCostText;

	[Header("Buttons")]
	[SerializeField]
	private Button buyUsingDiamondsButton;

	[SerializeField]
	private Button buyUsingVideoAdButton;

	[Header("Ride items")]
	[SerializeField]
	private Image rideImage;

	[SerializeField]
	private GameObject rideParentObject;

	[SerializeField]
	private StatUpgradeDescription statOneRide;

	[SerializeField]
	private StatUpgradeDescription statTwoRide;

	[SerializeField]
	private StatUpgradeDescription statThreeRide;

	[Header("Character items")]
	[SerializeField]
	private Image characterImage;

	[SerializeField]
	private GameObject characterParentObject;

	[SerializeField]
	private StatUpgradeDescription statOneCharacter;

	[SerializeField]
	private StatUpgradeDescription statTwoCharacter;

	[SerializeField]
	private StatUpgradeDescription statThreeCharacter;

	[Header("External items")]
	[SerializeField]
	private IAPInstantBuyCurrencyPopupView instantBuyCurrencyPopup;

	/// <summary>
	/// Read only while hasRideIdentifier is true; ShowCharacter leaves the previous value in place.
	/// </summary>
	private string rideIdentifier = string.Empty;

	/// <summary>
	/// True after ShowRide and false after ShowCharacter; UpdateImage and UpdateLevelValues branch
	/// on it.
	/// </summary>
	private bool hasRideIdentifier;

	private string characterIdentifier = string.Empty;

	/// <summary>
	/// Set by UpdateButtons. A value of zero means the video path is offered, and the diamond
	/// handler then does nothing.
	/// </summary>
	private int diamondsCost;

	/// <summary>
	/// Invoked once the player has either spent the diamonds or finished the rewarded video.
	/// </summary>
	private Action hasWatchedAdOrHasPurchasedTryout;

	private Action hasClickedClose;

	private TSLocalization Localization
	{
		get
		{
			return Singleton<TSLocalization>.Instance;
		}
	}

	/// <summary>
	/// The currently equipped character skin; its stat levels are the baseline the offered
	/// character is compared against.
	/// </summary>
	private ObscuredString SelectedCharacterId
	{
		get
		{
			return PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
		}
	}

	private ObscuredString SelectedRideId
	{
		get
		{
			return PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
		}
	}

	public void ShowRide(string rideIdentifier, Action hasWatchedAdOrHasPurchasedTryout, Action hasClickedClose)
	{
		// The identifier, flag and callbacks are assigned first because UpdateImage, UpdateButtons
		// and UpdateLevelValues all read them.
		hasRideIdentifier = true;
		this.hasWatchedAdOrHasPurchasedTryout = hasWatchedAdOrHasPurchasedTryout;
		this.hasClickedClose = hasClickedClose;
		this.rideIdentifier = rideIdentifier;
		UpdateImage();
		UpdateButtons();
		base.gameObject.SetActive(true);
		StartCoroutine(ShowRoutine());
		base.IsShowing = true;
		// Only one of the two stat groups is visible at a time.
		characterParentObject.SetActive(false);
		rideParentObject.SetActive(true);
		UpdateLevelValues();
	}

	public void ShowCharacter(string characterIdentifier, Action hasWatchedAd, Action hasClickedClose)
	{
		hasRideIdentifier = false;
		this.characterIdentifier = characterIdentifier;
		hasWatchedAdOrHasPurchasedTryout = hasWatchedAd;
		this.hasClickedClose = hasClickedClose;
		UpdateImage();
		UpdateButtons();
		base.gameObject.SetActive(true);
		StartCoroutine(ShowRoutine());
		base.IsShowing = true;
		characterParentObject.SetActive(true);
		rideParentObject.SetActive(false);
		UpdateLevelValues();
	}

	/// <summary>
	/// Clears the IsShowing flag that both Show methods set.
	/// </summary>
	public override void Hide()
	{
		base.Hide();
		base.IsShowing = false;
	}

	private void UpdateButtons()
	{
		// If either button is unassigned, nothing changes, and diamondsCost keeps its value from
		// the previous show.
		if (!(buyUsingDiamondsButton == null) && !(buyUsingVideoAdButton == null))
		{
			int @int = DataSheet.Settings.GetInt("tryoutpopup_diamonds_cost");
			bool flag = true;
			// While offline the video cannot be offered, so the flag forces the diamond button and
			// the cost comes from the separate no-internet setting.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				flag = false;
				@int = DataSheet.Settings.GetInt("tryoutpopup_diamonds_cost_no_internet");
			}
			diamondsCost = @int;
			// For example, online with a cost of 0 the video button is shown; online with a cost
			// of 5, or offline with any cost, the diamond button is shown with its cost as text.
			if (diamondsCost == 0 && flag)
			{
				buyUsingDiamondsButton.gameObject.SetActive(false);
				buyUsingVideoAdButton.gameObject.SetActive(true);
			}
			else
			{
				buyUsingDiamondsButton.gameObject.SetActive(true);
				buyUsingVideoAdButton.gameObject.SetActive(false);
				diamondsCostText.text = @int.ToString();
			}
		}
	}

	private void UpdateImage()
	{
		// If either image is unassigned, neither the image nor the subtitle is updated.
		if (!(rideImage == null) && !(characterImage == null))
		{
			if (hasRideIdentifier)
			{
				if (string.IsNullOrEmpty(rideIdentifier))
				{
					return;
				}
				string path = "GUI/Rides/Large/" + rideIdentifier;
				if (string.IsNullOrEmpty(path))
				{
					return;
				}
				// Resources.Load returns null when no sprite exists at this path, which leaves the
				// image with no sprite.
				Sprite sprite = Resources.Load<Sprite>(path);
				rideImage.gameObject.SetActive(true);
				characterImage.gameObject.SetActive(false);
				rideImage.sprite = sprite;
				// Rides always use one fixed subtitle key, while characters take their key from
				// their data entry.
				subTitleText.text = Localization.GetTranslation("recommended_subtitle_txt", false);
			}
			else
			{
				if (string.IsNullOrEmpty(characterIdentifier))
				{
					return;
				}
				DataCharacter characterById = DataSheet.Characters.GetCharacterById(characterIdentifier);
				string path = "GUI/Characters/Large/" + characterIdentifier;
				Sprite sprite2 = Resources.Load<Sprite>(path);
				rideImage.gameObject.SetActive(false);
				characterImage.gameObject.SetActive(true);
				characterImage.sprite = sprite2;
				string translationKey = characterById.GetTranslationKey();
				// An empty key leaves the subtitle showing whatever text it had before.
				if (!string.IsNullOrEmpty(translationKey))
				{
					subTitleText.text = Localization.GetTranslation(translationKey, false);
				}
			}
		}
	}

	/// <summary>
	/// For each of stats 1 to 3, the gain is the offered item's starting stat minus the current
	/// level of that stat on the player's selected item. A row is shown only when the gain is
	/// positive. For example, if the offered ride has startingStatOne 5 and the selected ride is at
	/// level 3, row one shows SetValues(3, 2); at level 5 or above, the row is hidden. Levels are
	/// read for both the character and the ride, but only one set is used.
	/// </summary>
	private void UpdateLevelValues()
	{
		int characterStatOneLevel = PlayerData.CharacterUnlocks.GetCurrentStatLevel(SelectedCharacterId, 1);
		int rideStatOneLevel = PlayerData.RideUnlocks.GetCurrentStatLevel(SelectedRideId, 1);
		int characterStatTwoLevel = PlayerData.CharacterUnlocks.GetCurrentStatLevel(SelectedCharacterId, 2);
		int rideStatTwoLevel = PlayerData.RideUnlocks.GetCurrentStatLevel(SelectedRideId, 2);
		int characterStatThreeLevel = PlayerData.CharacterUnlocks.GetCurrentStatLevel(SelectedCharacterId, 3);
		int rideStatThreeLevel = PlayerData.RideUnlocks.GetCurrentStatLevel(SelectedRideId, 3);
		int characterStatGain = 0;
		int rideStatGain = 0;
		if (hasRideIdentifier)
		{
			DataRide rideById = DataSheet.Rides.GetRideById(rideIdentifier);
			// The starting stats are cast to int, so any fractional part is dropped before the
			// subtraction.
			int rideStartingStatOne = (int)rideById.startingStatOne;
			int rideStartingStatTwo = (int)rideById.startingStatTwo;
			int rideStartingStatThree = (int)rideById.startingStatThree;
			rideStatGain = rideStartingStatOne - rideStatOneLevel;
			if (rideStatGain > 0)
			{
				statOneRide.container.SetActive(true);
				statOneRide.SetValues(rideStatOneLevel, rideStatGain);
			}
			else
			{
				statOneRide.container.SetActive(false);
			}
			rideStatGain = rideStartingStatTwo - rideStatTwoLevel;
			if (rideStatGain > 0)
			{
				statTwoRide.container.SetActive(true);
				statTwoRide.SetValues(rideStatTwoLevel, rideStatGain);
			}
			else
			{
				statTwoRide.container.SetActive(false);
			}
			rideStatGain = rideStartingStatThree - rideStatThreeLevel;
			if (rideStatGain > 0)
			{
				statThreeRide.container.SetActive(true);
				statThreeRide.SetValues(rideStatThreeLevel, rideStatGain);
			}
			else
			{
				statThreeRide.container.SetActive(false);
			}
		}
		else
		{
			DataCharacter characterById = DataSheet.Characters.GetCharacterById(characterIdentifier);
			int characterStartingStatOne = (int)characterById.startingStatOne;
			int characterStartingStatTwo = (int)characterById.startingStatTwo;
			int characterStartingStatThree = (int)characterById.startingStatThree;
			characterStatGain = characterStartingStatOne - characterStatOneLevel;
			if (characterStatGain > 0)
			{
				statOneCharacter.container.SetActive(true);
				statOneCharacter.SetValues(characterStatOneLevel, characterStatGain);
			}
			else
			{
				statOneCharacter.container.SetActive(false);
			}
			characterStatGain = characterStartingStatTwo - characterStatTwoLevel;
			if (characterStatGain > 0)
			{
				statTwoCharacter.container.SetActive(true);
				statTwoCharacter.SetValues(characterStatTwoLevel, characterStatGain);
			}
			else
			{
				statTwoCharacter.container.SetActive(false);
			}
			characterStatGain = characterStartingStatThree - characterStatThreeLevel;
			if (characterStatGain > 0)
			{
				statThreeCharacter.container.SetActive(true);
				statThreeCharacter.SetValues(characterStatThreeLevel, characterStatGain);
			}
			else
			{
				statThreeCharacter.container.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only forwards to the close callback; hiding is left to the caller.
	/// </summary>
	public void OnClosedButtonClicked()
	{
		if (hasClickedClose != null)
		{
			hasClickedClose();
		}
	}

	public void OnTryOutButtonClicked()
	{
		FabricEvents.LogShowVideoAdEvent("Try-out Button ( Recommended Popup )");
		// OnVideoWatched receives the outcome of the rewarded video.
		SpilAds.Show(enumAdType.RewardVideo, OnVideoWatched);
	}

	public void OnTryOutWithDiamondsClicked()
	{
		// Zero cost belongs to the video path, so a press on the diamond button is ignored.
		if (diamondsCost == 0)
		{
			return;
		}
		// AddDiamonds is called with a negative amount to deduct the cost. A false result is
		// treated as not enough diamonds: the player is offered the instant-buy popup for the same
		// amount, or a generic message if no popup is assigned.
		if (!PlayerData.Currencies.AddDiamonds(-diamondsCost, "Try-out Button ( Recommended Popup )", "Menu", true, true))
		{
			if (instantBuyCurrencyPopup != null)
			{
				instantBuyCurrencyPopup.Show(diamondsCost, false, null);
			}
			else
			{
				PopupUtil.Show("purchase_notenoughdiamonds", true, delegate
				{
				});
			}
		}
		else
		{
			// After a successful deduction, a wallet event is sent before the success callback
			// runs.
			SpilWalletUtil.SendWalletEvent("Try-out Button ( Recommended Popup )");
			if (hasWatchedAdOrHasPurchasedTryout != null)
			{
				hasWatchedAdOrHasPurchasedTryout();
			}
		}
	}

	private void OnVideoWatched(bool success)
	{
		// The result is ignored entirely when there is no LevelManager in the scene or PlayerData
		// is null.
		if (!(SingleSceneSingleton<LevelManager>.Instance == null) && !(PlayerData == null))
		{
			if (success)
			{
				if (hasWatchedAdOrHasPurchasedTryout != null)
				{
					hasWatchedAdOrHasPurchasedTryout();
				}
			}
			else
			{
				// A failed or skipped video does not grant the try-out; it only asks for another
				// rewarded video to be made available.
				SpilAds.RequestAvailable(enumAdType.RewardVideo, null);
			}
		}
	}
}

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

	private string rideIdentifier = string.Empty;

	private bool hasRideIdentifier;

	private string characterIdentifier = string.Empty;

	private int diamondsCost;

	private Action hasWatchedAdOrHasPurchasedTryout;

	private Action hasClickedClose;

	private TSLocalization Localization
	{
		get
		{
			return Singleton<TSLocalization>.Instance;
		}
	}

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
		hasRideIdentifier = true;
		this.hasWatchedAdOrHasPurchasedTryout = hasWatchedAdOrHasPurchasedTryout;
		this.hasClickedClose = hasClickedClose;
		this.rideIdentifier = rideIdentifier;
		UpdateImage();
		UpdateButtons();
		base.gameObject.SetActive(true);
		StartCoroutine(ShowRoutine());
		base.IsShowing = true;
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

	public override void Hide()
	{
		base.Hide();
		base.IsShowing = false;
	}

	private void UpdateButtons()
	{
		if (!(buyUsingDiamondsButton == null) && !(buyUsingVideoAdButton == null))
		{
			int @int = DataSheet.Settings.GetInt("tryoutpopup_diamonds_cost");
			bool flag = true;
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				flag = false;
				@int = DataSheet.Settings.GetInt("tryoutpopup_diamonds_cost_no_internet");
			}
			diamondsCost = @int;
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
				Sprite sprite = Resources.Load<Sprite>(path);
				rideImage.gameObject.SetActive(true);
				characterImage.gameObject.SetActive(false);
				rideImage.sprite = sprite;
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
				if (!string.IsNullOrEmpty(translationKey))
				{
					subTitleText.text = Localization.GetTranslation(translationKey, false);
				}
			}
		}
	}

	private void UpdateLevelValues()
	{
		int currentStatLevel = PlayerData.CharacterUnlocks.GetCurrentStatLevel(SelectedCharacterId, 1);
		int currentStatLevel2 = PlayerData.RideUnlocks.GetCurrentStatLevel(SelectedRideId, 1);
		int currentStatLevel3 = PlayerData.CharacterUnlocks.GetCurrentStatLevel(SelectedCharacterId, 2);
		int currentStatLevel4 = PlayerData.RideUnlocks.GetCurrentStatLevel(SelectedRideId, 2);
		int currentStatLevel5 = PlayerData.CharacterUnlocks.GetCurrentStatLevel(SelectedCharacterId, 3);
		int currentStatLevel6 = PlayerData.RideUnlocks.GetCurrentStatLevel(SelectedRideId, 3);
		int num = 0;
		int num2 = 0;
		if (hasRideIdentifier)
		{
			DataRide rideById = DataSheet.Rides.GetRideById(rideIdentifier);
			int num3 = (int)rideById.startingStatOne;
			int num4 = (int)rideById.startingStatTwo;
			int num5 = (int)rideById.startingStatThree;
			num2 = num3 - currentStatLevel2;
			if (num2 > 0)
			{
				statOneRide.container.SetActive(true);
				statOneRide.SetValues(currentStatLevel2, num2);
			}
			else
			{
				statOneRide.container.SetActive(false);
			}
			num2 = num4 - currentStatLevel4;
			if (num2 > 0)
			{
				statTwoRide.container.SetActive(true);
				statTwoRide.SetValues(currentStatLevel4, num2);
			}
			else
			{
				statTwoRide.container.SetActive(false);
			}
			num2 = num5 - currentStatLevel6;
			if (num2 > 0)
			{
				statThreeRide.container.SetActive(true);
				statThreeRide.SetValues(currentStatLevel6, num2);
			}
			else
			{
				statThreeRide.container.SetActive(false);
			}
		}
		else
		{
			DataCharacter characterById = DataSheet.Characters.GetCharacterById(characterIdentifier);
			int num6 = (int)characterById.startingStatOne;
			int num7 = (int)characterById.startingStatTwo;
			int num8 = (int)characterById.startingStatThree;
			num = num6 - currentStatLevel;
			if (num > 0)
			{
				statOneCharacter.container.SetActive(true);
				statOneCharacter.SetValues(currentStatLevel, num);
			}
			else
			{
				statOneCharacter.container.SetActive(false);
			}
			num = num7 - currentStatLevel3;
			if (num > 0)
			{
				statTwoCharacter.container.SetActive(true);
				statTwoCharacter.SetValues(currentStatLevel3, num);
			}
			else
			{
				statTwoCharacter.container.SetActive(false);
			}
			num = num8 - currentStatLevel5;
			if (num > 0)
			{
				statThreeCharacter.container.SetActive(true);
				statThreeCharacter.SetValues(currentStatLevel5, num);
			}
			else
			{
				statThreeCharacter.container.SetActive(false);
			}
		}
	}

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
		SpilAds.Show(enumAdType.RewardVideo, OnVideoWatched);
	}

	public void OnTryOutWithDiamondsClicked()
	{
		if (diamondsCost == 0)
		{
			return;
		}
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
			SpilWalletUtil.SendWalletEvent("Try-out Button ( Recommended Popup )");
			if (hasWatchedAdOrHasPurchasedTryout != null)
			{
				hasWatchedAdOrHasPurchasedTryout();
			}
		}
	}

	private void OnVideoWatched(bool success)
	{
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
				SpilAds.RequestAvailable(enumAdType.RewardVideo, null);
			}
		}
	}
}

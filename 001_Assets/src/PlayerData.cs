/*
 * Holds one player's saved state as flat flags, counters and selections, plus one sub-model per
 * feature area such as unlocks, currencies, scores, chests and powerups. Fields marked
 * NonSerialized carry track-selection and navigation state for the running session only. Merge
 * builds a fresh object from two saves. It takes most scalar fields from primary, ORs a few
 * one-way flags and hands each sub-model to that model's own static Merge. It then adds the
 * selected powerup count back into inventory and clamps tickets to the experience cap. Saving goes
 * through the GameController singleton.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class PlayerData
{

	/// <summary>
	/// Set to Application.version by the constructor and again by Merge; a loaded save can still
	/// carry another value.
	/// </summary>
	public string PlayerDataGameVersion;

	public string LoginToken;
	/// <summary>
	/// Fetched from the SDK singleton on first read and cached afterwards. An empty result is not
	/// cached, so each read retries until a non-empty id comes back.
	/// </summary>
	public string SpilUserId {
		get {
			if (string.IsNullOrEmpty(cachedSpilUserId)) {
				cachedSpilUserId = SpilGames.Unity.Spil.Instance.GetSpilUserId();
			}
			return cachedSpilUserId;
		}
	}

	public PlayerControlType activeControlType;
	public ObscuredInt selectedLevelIndex;
	/// <summary>
	/// Null or empty means no powerup is equipped; Merge then falls back to the secondary save's
	/// selection.
	/// </summary>
	public ObscuredString selectedPowerupIdentifier;
	/// <summary>
	/// Merge adds this count into the merged Powerups instead of copying it, so the merged object
	/// leaves this field at its default of 0.
	/// </summary>
	public ObscuredInt selectedPowerupCount;
	public ObscuredString previousRandomPowerupIdentifier;
	/// <summary>
	/// Merge does not copy didPlayTutorial or didShowStarterPackFirstTime, so both are false in a
	/// merged object.
	/// </summary>
	public bool didPlayTutorial;
	public bool didAttemptAuthentication;
	public string starterPackGameVersion;
	public bool didShowStarterPackFirstTime;

	//User Create Levels
	[System.NonSerialized]
	public string selectedLocalTrackName;
	[System.NonSerialized]
	public string selectedLocalTrackCreatorId;
	[System.NonSerialized]
	public int selectedLocalTrackRating;

	/// <summary>
	/// These are session-only, yet Merge still copies them from primary, so a merge during play
	/// keeps the pending navigation.
	/// </summary>
	[System.NonSerialized]
	public NavigateToType navigateToToken;
	[System.NonSerialized]
	public NavigateToType navigateToTokenTwo;

	/// <summary>
	/// Serialized counter advanced by GetNavigateToRideOrCharacter; its value modulo the cycle
	/// length picks the destination.
	/// </summary>
	public int navigateToIndexFromGame;
	/// <summary>
	/// Ride screens shown before one character screen, so a full cycle is this value plus one,
	/// which is 4.
	/// </summary>
	const int C_navigateToIndex_RideCount = 3;

	public bool purchasedAnyIAP;

	[System.NonSerialized]
	public NavigateToType userCreatedSource;

	public int PromotypeToShowIndex;
	public int PreviewPackToShowIndex;
	/// <summary>
	/// Merge does not copy this flag, so it resets to false after a merge.
	/// </summary>
	public bool HasSeenUserRateAppToday;
	public bool DidUserRateApp;
	public bool DidUserHasSeenMyDolphinApp;
	public int NumberOfTimesStartedDailyChallenge;


	public bool didShareAnyLevel;
	public int loadedCampaignLevelsVersion;
	public int normalFreeStartCounter;

	public int NumberOfTimesDailyChallengeRacedToday;

	/// <summary>
	/// Sub-models are created here, so a newly constructed PlayerData starts with empty models;
	/// Merge replaces every one with the result of that model's Merge.
	/// </summary>
	public PlayerTryOutModel TryOuts = new PlayerTryOutModel();
	public PlayerCharacterUnlockModel CharacterUnlocks = new PlayerCharacterUnlockModel();
	public PlayerSkinSelectionModel CharacterSkinSelections = new PlayerSkinSelectionModel();

	public PlayerTrackPieceUnlockModel TrackPieces = new PlayerTrackPieceUnlockModel();

	public PlayerRideUnlockModel RideUnlocks = new PlayerRideUnlockModel();
	public PlayerSkinSelectionModel RideSkinSelections = new PlayerSkinSelectionModel();

	public PlayerLevelScoreModel LevelScores = new PlayerLevelScoreModel();
	public PlayerExperienceModel Experience = new PlayerExperienceModel();
	public PlayerCurrencyModel Currencies = new PlayerCurrencyModel();
	public PlayerCooldownTimesModel CooldownTimes = new PlayerCooldownTimesModel();
	public PlayerDailyLoginModel DailyLogins = new PlayerDailyLoginModel();
	public PlayerAchievementModel Achievements = new PlayerAchievementModel();
	public PlayerWorldmapUnlocksModel WorldmapUnlocks = new PlayerWorldmapUnlocksModel();
	public PlayerPackDataModel Packs = new PlayerPackDataModel();
	public PlayerFreeUpgradeModel FreeStatUpgrades = new PlayerFreeUpgradeModel();
	public PlayerChestDataModel Chests = new PlayerChestDataModel();

	public ObscuredBool canShowAds;

	// Deprecated settings.
	public ObscuredFloat musicVolume = 1.0f;
	public ObscuredFloat sfxVolume = 1.0f;
	public ObscuredInt selectedWorldIndex = 1;

	public PlayerPowerupModel Powerups = new PlayerPowerupModel();
	/// <summary>
	/// Starts at -1 and is not copied by Merge, so a merged object is back at -1.
	/// </summary>
	public int DaynumberDailyChallenge = -1;
	public List<string> PreviousDailyChallengeLeaguesRanksUnlockedToday = new List<string>();

	public List<int> shownIdsForRateAppTeases = new List<int>();

	public List<string> lastBoughtOffersPerGameVersion = new List<string>();

	/// <summary>
	/// Backing cache for SpilUserId; it is never saved, so each session fetches the id again.
	/// </summary>
	[System.NonSerialized]
	string cachedSpilUserId = string.Empty;


	public PlayerData () {
		PlayerDataGameVersion = Application.version;
	}

	/// <summary>
	/// Saves straight away, so the token persists without waiting for another save.
	/// </summary>
	public void SetLoginToken(string newToken)
	{
		LoginToken = newToken;
		Singleton<GameController>.Instance.SavePlayerData(false, null);
	}

	/// <summary>
	/// The counter increments before the test. Calls 1 to 3 of a cycle return Select_Ride and call
	/// 4 returns Select_Character; for example, 7 becomes 8, 8 % 4 == 0, so the result is
	/// Character.
	/// </summary>
	public NavigateToType GetNavigateToRideOrCharacter()
	{
		navigateToIndexFromGame++;
		NavigateToType result = NavigateToType.Select_Ride;
		if (navigateToIndexFromGame % (C_navigateToIndex_RideCount+1) == 0) {
			result = NavigateToType.Select_Character;
		} 
		return result;
	}

	/// <summary>
	/// Both arguments must be non-null because their fields are read unconditionally; the result is
	/// a new object, but some members are shared with the inputs.
	/// </summary>
	public static PlayerData Merge(PlayerData primary, PlayerData secondary) {
		PlayerData toReturn = new PlayerData ();

		// always primary, static data or one device data
		toReturn.selectedLocalTrackName = primary.selectedLocalTrackName;
		toReturn.selectedLocalTrackCreatorId = primary.selectedLocalTrackCreatorId;
		toReturn.selectedLocalTrackRating = primary.selectedLocalTrackRating;
		toReturn.navigateToToken = primary.navigateToToken;
		toReturn.navigateToTokenTwo = primary.navigateToTokenTwo; // just redundance
		toReturn.navigateToIndexFromGame = primary.navigateToIndexFromGame;
		toReturn.userCreatedSource = primary.userCreatedSource;
		toReturn.PreviewPackToShowIndex = primary.PreviewPackToShowIndex;
		toReturn.PromotypeToShowIndex = primary.PromotypeToShowIndex;
		// Assigned by reference, so the result shares this list with primary; the same holds for
		// the other List fields copied below.
		toReturn.shownIdsForRateAppTeases = primary.shownIdsForRateAppTeases;
        // One-way flags are ORed, so a true on either save survives the merge.
        toReturn.DidUserRateApp = primary.DidUserRateApp || secondary.DidUserRateApp;
		toReturn.DidUserHasSeenMyDolphinApp = primary.DidUserHasSeenMyDolphinApp || secondary.DidUserHasSeenMyDolphinApp;
		toReturn.didShareAnyLevel = primary.didShareAnyLevel || secondary.didShareAnyLevel;
		toReturn.starterPackGameVersion = primary.starterPackGameVersion;

		toReturn.purchasedAnyIAP = primary.purchasedAnyIAP || secondary.purchasedAnyIAP;
		toReturn.normalFreeStartCounter = primary.normalFreeStartCounter;

		// ORed as well, so ads stay enabled if either save allowed them.
		toReturn.canShowAds = primary.canShowAds || secondary.canShowAds;
		toReturn.LoginToken = primary.LoginToken;
		toReturn.activeControlType = primary.activeControlType;
		toReturn.NumberOfTimesDailyChallengeRacedToday = primary.NumberOfTimesDailyChallengeRacedToday;


		//Merge equiped powerups (primary/client first, secondary otherwise)
		bool hasPowerupOnClient = !string.IsNullOrEmpty(primary.selectedPowerupIdentifier);
		// Count and id come from the same save to keep them paired; a primary with an id but a
		// count of 0 does not fall back to secondary.
		int selectedPowerupCount = 0;
		if (hasPowerupOnClient)
		{
			toReturn.selectedPowerupIdentifier = primary.selectedPowerupIdentifier;
			selectedPowerupCount = primary.selectedPowerupCount;
		} else
		{
			toReturn.selectedPowerupIdentifier = secondary.selectedPowerupIdentifier;
			selectedPowerupCount = secondary.selectedPowerupCount;
		}

		// previous powerups
		if (!string.IsNullOrEmpty(primary.previousRandomPowerupIdentifier))
		{
			toReturn.previousRandomPowerupIdentifier = primary.previousRandomPowerupIdentifier;
		} else
		{
			toReturn.previousRandomPowerupIdentifier = secondary.previousRandomPowerupIdentifier;
		}

		// The order matters for Packs.MergeLegacy. It receives the partly built result after
		// unlocks, currencies and experience are merged, but before FreeStatUpgrades, Chests and
		// Powerups.
		toReturn.TryOuts = PlayerTryOutModel.Merge (primary.TryOuts, secondary.TryOuts);
		toReturn.CharacterSkinSelections = PlayerSkinSelectionModel.Merge (primary.CharacterSkinSelections, secondary.CharacterSkinSelections);
		toReturn.RideSkinSelections = PlayerSkinSelectionModel.Merge (primary.RideSkinSelections, secondary.RideSkinSelections);
		toReturn.CharacterUnlocks = PlayerCharacterUnlockModel.Merge (primary.CharacterUnlocks, secondary.CharacterUnlocks);
		toReturn.RideUnlocks = PlayerRideUnlockModel.Merge (primary.RideUnlocks, secondary.RideUnlocks);
		toReturn.TrackPieces = PlayerTrackPieceUnlockModel.Merge (primary.TrackPieces, secondary.TrackPieces);
		toReturn.Currencies = PlayerCurrencyModel.Merge (primary.Currencies, secondary.Currencies);
		toReturn.Experience = PlayerExperienceModel.Merge (primary.Experience, secondary.Experience); 
		toReturn.LevelScores = PlayerLevelScoreModel.Merge (primary.LevelScores, secondary.LevelScores);
		toReturn.CooldownTimes = PlayerCooldownTimesModel.Merge (primary.CooldownTimes, secondary.CooldownTimes);
		toReturn.DailyLogins = PlayerDailyLoginModel.Merge (primary.DailyLogins, secondary.DailyLogins);
		toReturn.Achievements = PlayerAchievementModel.Merge (primary.Achievements, secondary.Achievements);
		toReturn.WorldmapUnlocks = PlayerWorldmapUnlocksModel.Merge (primary.WorldmapUnlocks, secondary.WorldmapUnlocks);
		toReturn.Packs = PlayerPackDataModel.Merge (primary.Packs, secondary.Packs);
		toReturn.Packs.MergeLegacy (toReturn);
		toReturn.FreeStatUpgrades = PlayerFreeUpgradeModel.Merge (primary.FreeStatUpgrades, secondary.FreeStatUpgrades);
		toReturn.Chests = PlayerChestDataModel.Merge (primary.Chests, secondary.Chests);
		toReturn.Powerups = PlayerPowerupModel.Merge (primary.Powerups, secondary.Powerups);

		//significant differences in data, we add instead of overwrite.
		if (selectedPowerupCount != 0)
		{
			toReturn.Powerups.AddPowerupCount(toReturn.selectedPowerupIdentifier, selectedPowerupCount, "Client-Server Merge", "Merge", false, false);
		}

		//CAP RESTRICTION
		if (toReturn.Currencies.currencyData.ticketAmount > toReturn.Experience.PlayerMaxTickets) {
			toReturn.Currencies.currencyData.ticketAmount = toReturn.Experience.PlayerMaxTickets;
			toReturn.Currencies.RaiseUpdateCurrencyEventManually();
		}

		//Deprecated
		toReturn.musicVolume = primary.musicVolume;
		toReturn.sfxVolume = primary.sfxVolume;
		toReturn.selectedLevelIndex = primary.selectedLevelIndex;
		toReturn.selectedWorldIndex = primary.selectedWorldIndex;
		toReturn.didAttemptAuthentication = primary.didAttemptAuthentication;

		// Stamped with the running build, not with either input's version.
		toReturn.PlayerDataGameVersion = Application.version;

		toReturn.loadedCampaignLevelsVersion = primary.loadedCampaignLevelsVersion;

		toReturn.lastBoughtOffersPerGameVersion = primary.lastBoughtOffersPerGameVersion;

		toReturn.NumberOfTimesStartedDailyChallenge = primary.NumberOfTimesStartedDailyChallenge;
		toReturn.PreviousDailyChallengeLeaguesRanksUnlockedToday = primary.PreviousDailyChallengeLeaguesRanksUnlockedToday;

		// Sent on every merge, whether or not anything differed.
		SpilWalletUtil.SendWalletEvent ("Client-Server Merge");

		return toReturn;
	}


	/// <summary>
	/// Returns 0 when Powerups is null or holds no entry for the selected id; otherwise it returns
	/// that entry's stored amount.
	/// </summary>
	public int GetSelectedPowerupCount()
	{
		if (Powerups == null){
			return 0;
		}
		PlayerPowerupData powerupToUse = Powerups.GetById (selectedPowerupIdentifier);
		if (powerupToUse == null) {
			return 0;
		}
		return powerupToUse.powerupAmount;
	}

}

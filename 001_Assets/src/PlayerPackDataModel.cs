/*
 * Records which in-app purchase packs the player owns and applies a pack's rewards to the rest of
 * the player data when it is bought. PurchasePack looks the pack up in the data sheet, records it
 * once, and then grants each reward by type through the currency, experience and unlock models. A
 * countdown seeded from data-sheet settings decides when a pack offer appears on its own: it is
 * decremented, counts as due at zero or below, and is reset to the total setting. Merge and
 * MergeLegacy fold in bought packs from another save and from older per-pack flags.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerPackDataModel
{
	public List<PlayerPackData> playerBoughtPacks = new List<PlayerPackData>();

	/// <summary>
	/// Not saved, so it starts as true on every load.
	/// </summary>
	[NonSerialized]
	public bool showPackForReturningPlayer = true;

	public int shouldShowPackCountdown;

	private PlayerData PlayerData => GameController.PlayerData;

	private ParsedDataSheet DataSheet => GameController.DataSheet;

	/// <summary>
	/// Seeds the countdown from the initial setting; a new instance starts at zero, so the test
	/// passes here. If the data sheet is not loaded, the countdown becomes -1, which already counts
	/// as due.
	/// </summary>
	public PlayerPackDataModel()
	{
		if (shouldShowPackCountdown == 0)
		{
			shouldShowPackCountdown = GetPackShowCooldownInitialSetting();
		}
	}

	/// <summary>
	/// Used by Merge. Shares the given list instead of copying it, and leaves the countdown at
	/// zero.
	/// </summary>
	public PlayerPackDataModel(List<PlayerPackData> data)
	{
		playerBoughtPacks = data;
	}

	/// <summary>
	/// Falls back to 6 when the setting is missing or empty. When the text does not parse, TryParse
	/// leaves result at 0, so a malformed value yields 0.
	/// </summary>
	public int GetPackShowCooldownTotalSetting()
	{
		if (DataSheet == null)
		{
			return -1;
		}
		int result = 6;
		string settingValue = DataSheet.Settings.Get("pack_showcooldown_total");
		if (string.IsNullOrEmpty(settingValue) || !int.TryParse(settingValue, out result))
		{
			return result;
		}
		return result;
	}

	/// <summary>
	/// Same lookup as the total setting, but for the countdown's starting value.
	/// </summary>
	public int GetPackShowCooldownInitialSetting()
	{
		if (DataSheet == null)
		{
			return -1;
		}
		int result = 6;
		string settingValue = DataSheet.Settings.Get("pack_showcooldown_initial");
		if (string.IsNullOrEmpty(settingValue) || !int.TryParse(settingValue, out result))
		{
			return result;
		}
		return result;
	}

	public bool DidBuyPack(int packId)
	{
		for (int i = 0; i < playerBoughtPacks.Count; i++)
		{
			if (playerBoughtPacks[i].identifier == packId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Maps a pack to the bundles that contain its contents: pack 4 covers 0 through 3, pack 3
	/// covers 1 and 2, and packs 5 and 6 stand for each other. Example: asking about 2 is true if
	/// 2, 3 or 4 was bought.
	/// </summary>
	public bool DidPlayerBuyPackContents(int packId)
	{
		switch (packId)
		{
		default:
			return DidBuyPack(packId);
		case 0:
			return DidBuyPack(0) || DidBuyPack(4);
		case 1:
			return DidBuyPack(1) || DidBuyPack(3) || DidBuyPack(4);
		case 2:
			return DidBuyPack(2) || DidBuyPack(3) || DidBuyPack(4);
		case 3:
			return DidBuyPack(3) || DidBuyPack(4);
		case 4:
			return DidBuyPack(4);
		case 5:
		case 6:
			return DidBuyPack(5) || DidBuyPack(6);
		}
	}

	/// <summary>
	/// True when any owned pack contains the given reward identifier, according to the data sheet's
	/// pack contents.
	/// </summary>
	public bool DidBuyOtherPrizeInPack(string identifier)
	{
		for (int i = 0; i < playerBoughtPacks.Count; i++)
		{
			bool getIsOtherReward = DataSheet.IAPPacks.ExistsInPack(playerBoughtPacks[i].identifier, identifier);
			if (getIsOtherReward)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Unknown pack ids do nothing. The pack is listed only once, but its rewards are granted on
	/// every call, so buying it again pays out again. Count values go through int.Parse, which
	/// throws on text that is not a number.
	/// </summary>
	public void PurchasePack(int identifier, DateTime timestamp, string reason, string location, bool saveAutomatically = true)
	{
		DataIAPPack byId = DataSheet.IAPPacks.GetById(identifier);
		if (byId == null)
		{
			return;
		}
		PlayerPackData item = new PlayerPackData(identifier, timestamp.Ticks);
		if (!DidBuyPack(identifier))
		{
			playerBoughtPacks.Add(item);
		}
		List<SingleReward> singleRewardCollectionById = DataSheet.General.GetSingleRewardCollectionById(byId.packRewardKey);
		for (int i = 0; i < singleRewardCollectionById.Count; i++)
		{
			SingleReward current = singleRewardCollectionById[i];
			string rewardType = current.rewardType;
			switch (rewardType)
			{
			// These reward types grant nothing here.
			case "score":
			case "questionmark":
			case "pack":
			case "ticket_refill":
				break;
			case "diamond":
				PlayerData.Currencies.AddDiamonds(int.Parse(current.rewardValue), reason, location, true, false);
				break;
			case "gold":
				PlayerData.Currencies.AddGold(int.Parse(current.rewardValue), reason, location, true, false);
				break;
			case "ticket":
				PlayerData.Currencies.AddTickets(int.Parse(current.rewardValue), reason, location, true, false);
				break;
			case "xp":
				PlayerData.Experience.AddExperience(int.Parse(current.rewardValue), true, true);
				break;
			case "character":
				// CH_ALL, RI_ALL and TP_ALL unlock the whole set; any other value is looked up by
				// id in the data sheet.
				if (current.rewardValue == "CH_ALL")
				{
					PlayerData.CharacterUnlocks.UnlockAllCharacters(reason, location);
				}
				else
				{
					DataCharacter characterById = DataSheet.Characters.GetCharacterById(current.rewardValue);
					PlayerData.CharacterUnlocks.UnlockCharacter(characterById.identifier, characterById.group, reason, location);
				}
				break;
			case "ride":
				if (current.rewardValue == "RI_ALL")
				{
					PlayerData.RideUnlocks.UnlockAllRides(reason, location);
				}
				else
				{
					DataRide rideById = DataSheet.Rides.GetRideById(current.rewardValue);
					PlayerData.RideUnlocks.UnlockRide(rideById.identifier, rideById.group, reason, location);
				}
				break;
			case "trackpiece":
				if (current.rewardValue == "TP_ALL")
				{
					PlayerData.TrackPieces.UnlockAllPieces(reason, location);
				}
				else
				{
					DataTrackPiece byId2 = DataSheet.TrackPieces.GetById(current.rewardValue);
					PlayerData.TrackPieces.UnlockPiece(byId2.identifier, reason, location);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Builds on primary's list, which the result shares, and keeps primary's display state. It
	/// appends each secondary purchase whose id is not already present.
	/// </summary>
	public static PlayerPackDataModel Merge(PlayerPackDataModel primary, PlayerPackDataModel secondary)
	{
		PlayerPackDataModel playerPackDataModel = new PlayerPackDataModel(primary.playerBoughtPacks);
		playerPackDataModel.showPackForReturningPlayer = primary.showPackForReturningPlayer;
		playerPackDataModel.shouldShowPackCountdown = primary.shouldShowPackCountdown;
		for (int i = 0; i < secondary.playerBoughtPacks.Count; i++)
		{
			ObscuredInt identifier = secondary.playerBoughtPacks[i].identifier;
			if (!playerPackDataModel.DidBuyPack(identifier))
			{
				playerPackDataModel.playerBoughtPacks.Add(secondary.playerBoughtPacks[i]);
			}
		}
		return playerPackDataModel;
	}

	public void ResetPackCountdown()
	{
		shouldShowPackCountdown = GetPackShowCooldownTotalSetting();
	}

	public void DecrementShowPackCountdown()
	{
		shouldShowPackCountdown--;
	}

	/// <summary>
	/// Zero or below means the offer is due, including the -1 used when the data sheet was missing.
	/// </summary>
	public bool ShouldShowPackAutomatically()
	{
		return shouldShowPackCountdown <= 0;
	}

	/// <summary>
	/// Converts per-pack flags kept by the character and ride unlock models into pack records dated
	/// now, skipping ids already owned. Pack 4 is added only when both the all-characters and
	/// all-rides flags are set.
	/// </summary>
	public void MergeLegacy(PlayerData mergedPlayerData)
	{
		bool flag = mergedPlayerData.CharacterUnlocks.iapAllCharacterPack;
		bool flag2 = mergedPlayerData.RideUnlocks.iapRidePackOne;
		bool flag3 = mergedPlayerData.RideUnlocks.iapRidePackTwo;
		bool flag4 = mergedPlayerData.RideUnlocks.iapAllRidePack;
		long ticks = DateTime.UtcNow.Ticks;
		if (flag && !DidBuyPack(0))
		{
			playerBoughtPacks.Add(new PlayerPackData(0, ticks));
		}
		if (flag2 && !DidBuyPack(1))
		{
			playerBoughtPacks.Add(new PlayerPackData(1, ticks));
		}
		if (flag3 && !DidBuyPack(2))
		{
			playerBoughtPacks.Add(new PlayerPackData(2, ticks));
		}
		if (flag4 && !DidBuyPack(3))
		{
			playerBoughtPacks.Add(new PlayerPackData(3, ticks));
		}
		if (flag && flag4 && !DidBuyPack(4))
		{
			playerBoughtPacks.Add(new PlayerPackData(4, ticks));
		}
	}
}

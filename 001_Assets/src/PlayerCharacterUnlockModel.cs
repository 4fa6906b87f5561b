/*
 * Keeps the list of characters a player has unlocked, with each one's three stat upgrade counters,
 * and handles buying, unlocking and upgrading them. Purchases look up the character or stat cost
 * in the shared data sheet through GameController and take gold or diamonds from the player's
 * currencies. They then record the unlock or the new counter. That unlock step queues a wallet
 * inventory event, which the purchase sends on success or resets on failure. A lookup by
 * identifier can itself add an entry when the pack check says so, and Merge folds a second copy of
 * the model into a first, keeping the higher counter for each stat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Linq.Expressions;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Class containing all unlocked character data models for a player's savegame
/// </summary>
[Serializable]
public class PlayerCharacterUnlockModel
{
	/// <summary>
	/// Entries for unlocked characters; lookups scan it in order and take the first entry whose
	/// identifier matches.
	/// </summary>
	public List<PlayerCharacterUnlock> playerCharacterUnlocks = new List<PlayerCharacterUnlock>();

#pragma warning disable 0618
	[Obsolete("Since version 0.85.0, PlayerPackDataModel is used to save pack purchases. This variable only exists for users that upgrade from those versions!")]
	public ObscuredBool iapAllCharacterPack = false;
#pragma warning restore 0618

	//============================================
	// Constructors
	//============================================
	public PlayerCharacterUnlockModel()
	{

	}
	
	public PlayerCharacterUnlockModel(List<PlayerCharacterUnlock> data)
	{
		// Keeps the given list object itself rather than a copy, so later unlocks are added to the
		// caller's list as well.
		this.playerCharacterUnlocks = data;
	}

	//============================================
	// Properties
	//============================================
	ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	/// <summary>
	/// Null when the list is null or empty, otherwise the earliest entry added.
	/// </summary>
	public PlayerCharacterUnlock First
	{
		get
		{
			if (playerCharacterUnlocks == null || playerCharacterUnlocks.Count == 0)
			{
				return null;
			}
			return playerCharacterUnlocks[0];
		}
	}

	//============================================
	// Public methods
	//============================================
	/// <summary>
	/// Get a PlayerCharacterUnlock instance by identifier
	/// </summary>
	public PlayerCharacterUnlock GetCharacterById(string identifier)
	{
		for (int i = 0; i < playerCharacterUnlocks.Count; i++)
		{
			if (playerCharacterUnlocks[i].identifier.Equals(identifier))
			{
				return playerCharacterUnlocks[i];
			}
		}

		// When the player has no entry but the pack check in PlayerData.Packs returns true for
		// this identifier, an entry is created here with no wallet event and then found by the
		// second search, so a plain lookup can grow the list.
		if(PlayerData.Packs.DidBuyOtherPrizeInPack(identifier))
		{
			//Unlock bird
			DataCharacter charData = DataSheet.Characters.GetCharacterById(identifier);
			UnlockCharacterInternal(identifier, (int)charData.group);

			for (int i = 0; i < playerCharacterUnlocks.Count; i++)
			{
				if (playerCharacterUnlocks[i].identifier.Equals(identifier))
				{
					return playerCharacterUnlocks[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns a new list on each call, empty when no unlocked character has that group.
	/// </summary>
	public List<PlayerCharacterUnlock> GetCharactersByGroup(int group)
	{
		List<PlayerCharacterUnlock> result = new List<PlayerCharacterUnlock>();

		for (int i = 0; i < playerCharacterUnlocks.Count; i++)
		{
			if (playerCharacterUnlocks[i].group == group)
			{
				result.Add(playerCharacterUnlocks[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// Charges the given cost instead of the data sheet price. If the character already has an
	/// entry it returns true without charging anything; if the data sheet has no such character it
	/// returns false.
	/// </summary>
	public bool PurchaseCharacterCustomAmount(string identifier, int cost, bool buyWithGold, string reason, string location)
	{
		
		
		PlayerCharacterUnlock unlock = GetCharacterById(identifier);
		
		if (unlock == null)
		{
			DataCharacter charAsset = DataSheet.Characters.GetCharacterById(identifier);
			if (charAsset == null) return false;
			
			bool didRemoveCurrency = false;
			// Cost is passed negated to AddGold or AddDiamonds, so a cost of 500 becomes -500; a
			// false result stops the purchase before any unlock is recorded.
			if (buyWithGold)
			{
				didRemoveCurrency = PlayerData.Currencies.AddGold(-cost, reason, location);
			}
			else
			{
				didRemoveCurrency = PlayerData.Currencies.AddDiamonds(-cost, reason, location);
			}
				
			if (didRemoveCurrency)
			{
				// Actually create a model for unlocked character
				bool wasUnlocked = UnlockCharacter(identifier, (int)charAsset.group, reason, location);
				
                // UnlockCharacter queued a wallet event under this reason; it is sent on success
                // and reset from the queue otherwise.
                if (wasUnlocked)
                {
                    SpilWalletUtil.SendWalletEvent(reason);
					return true;
				}
                else
                {
                    SpilWalletUtil.ResetWalletQueue(reason);
					return false;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Picks goldCost or diamondCost from the data sheet and delegates to
	/// PurchaseCharacterCustomAmount. An identifier the data sheet does not contain returns true
	/// with no charge and no unlock.
	/// </summary>
	public bool PurchaseCharacter(string identifier, bool buyWithGold, string reason, string location)
	{
		
		DataCharacter charAsset = DataSheet.Characters.GetCharacterById(identifier);
		if (charAsset != null)
		{
			if (buyWithGold)
			{
				return PurchaseCharacterCustomAmount(identifier, (int)charAsset.goldCost, buyWithGold, reason, location);
			}
			else
			{
				return PurchaseCharacterCustomAmount(identifier, (int)charAsset.diamondCost, buyWithGold, reason, location);
			}
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Only pack ids 0 and 4 map to characters, both to every available character in the data
	/// sheet; any other id gives a new empty list.
	/// </summary>
	public List<DataCharacter> GetCharactersInPack(int packId)
	{
		if(packId == 0)
		{
			//All character pack
			return DataSheet.Characters.AvailableCharacters;
		}
		else if (packId == 4)
		{
			//Collector pack
			return DataSheet.Characters.AvailableCharacters;
		}
		else
		{
			return new List<DataCharacter>();
		}
	}

	/// <summary>
	/// Adds an entry only when none exists, so repeated calls never duplicate a character, but the
	/// wallet inventory event is queued on every call.
	/// </summary>
	public bool UnlockCharacter(string identifier, int group, string reason, string location)
	{
		
		PlayerCharacterUnlock unlock = GetCharacterById(identifier);
		
		if (unlock == null)
		{
			// Actually create a model for unlocked character
			unlock = UnlockCharacterInternal(identifier, group);
		}

        SpilWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);

		return true;
	}

	/// <summary>
	/// Unlocks every available character from the data sheet with the same reason and location,
	/// queuing one wallet event per character and sending none here.
	/// </summary>
	public void UnlockAllCharacters(string reason, string location)
	{
		List<DataCharacter> chars = DataSheet.Characters.AvailableCharacters;
		for (int i = 0; i < chars.Count; i++)
		{
			UnlockCharacter(chars[i].identifier, chars[i].group, reason, location);
		}
	}

	/// <summary>
	/// Only use this for internal purposes! Does not create wallet event data but just unlocks the character
	/// </summary>
	private PlayerCharacterUnlock UnlockCharacterInternal(string identifier, int group)
	{
		// Appends without checking for an existing entry, so callers must first confirm the
		// identifier is absent, as GetCharacterById and UnlockCharacter do.
		PlayerCharacterUnlock unlock = new PlayerCharacterUnlock(identifier, group);
		playerCharacterUnlocks.Add(unlock);

		return unlock;
	}

	/// <summary>
	/// Returns the current upgrad level for a specific character and stat
	/// </summary>
	public int GetCurrentStatLevel(string identifier, int statNumber)
	{
		// A stat level is the data sheet's starting value plus the player's upgrade counter, for
		// example startingStatOne 2 with statOneUpgradeCounter 3 gives level 5. Characters without
		// a data sheet entry report 0.
		DataCharacter dataChar = DataSheet.Characters.GetCharacterById(identifier);

		if (dataChar == null)
		{
			//No such character data
			return 0;
		}

		PlayerCharacterUnlock playerChar = GetCharacterById(identifier);
		// A character with no entry reports only the starting value for stats 1 to 3.
		if (playerChar == null)
		{
			//Character is not unlocked
			//return starting stat level
			if (statNumber == 1)
			{
				return (int)dataChar.startingStatOne;
			}
			else if (statNumber == 2)
			{
				return (int)dataChar.startingStatTwo;
			}
			else if (statNumber == 3)
			{
				return (int)dataChar.startingStatThree;
			}
		}

		if (statNumber == 1)
		{
			return (int)dataChar.startingStatOne + (int)playerChar.statOneUpgradeCounter;
		}
		else if (statNumber == 2)
		{
			return (int)dataChar.startingStatTwo + (int)playerChar.statTwoUpgradeCounter;
		}
		else if (statNumber == 3)
		{
			return (int)dataChar.startingStatThree + (int)playerChar.statThreeUpgradeCounter;
		}

		// Reached for stat numbers other than 1, 2 or 3 on a character that has an entry.
		Debug.LogError("Unable to get stat level for number " + statNumber);
		return 0;
	}

	public bool PurchaseStatWithGold(string identifier, int statNumber, string reason, string location)
	{
		
		// Only characters that have an entry and also exist in the data sheet can be upgraded;
		// otherwise false is returned before any currency is touched.
		PlayerCharacterUnlock playerChar = GetCharacterById(identifier);
		if (playerChar == null)
		{
			return false;
		}

		DataCharacter dataChar = DataSheet.Characters.GetCharacterById(identifier);
		if (dataChar == null)
		{
			return false;
		}

		// Prices the next level: with starting value 2 and counter 3 the current level is 5, so
		// the cost is looked up for level 6.
		int currentLevel = PlayerData.CharacterUnlocks.GetCurrentStatLevel(identifier, statNumber) + 1;
		int cost = GameController.DataSheet.StatUpgrades.GetGoldCostForUpgrade(currentLevel);
		// A cost of int.MaxValue from the cost table is turned into 0, so that upgrade goes ahead
		// without taking any gold.
		if(cost == int.MaxValue)
		{
			cost = 0;
		}
		// New counter value, one above the stored one (3 becomes 4), because UnlockStatTo sets the
		// counter rather than adding to it. An unrecognised stat number leaves it at 1.
		int amount = 1;
		if (statNumber == 1)
		{
			amount += (int)playerChar.statOneUpgradeCounter;
		}
		if (statNumber == 2)
		{
			amount += (int)playerChar.statTwoUpgradeCounter;
		}
		if (statNumber == 3)
		{
			amount += (int)playerChar.statThreeUpgradeCounter;
		}
		
		// A false result from AddGold ends the purchase with false and no counter change.
		bool didRemoveCurrency = PlayerData.Currencies.AddGold(-cost, reason, location);
			
		if (didRemoveCurrency)
		{
			bool wasUnlocked = UnlockStatTo(identifier, statNumber, amount, reason, location);
				
            if(wasUnlocked)
            {
                SpilWalletUtil.SendWalletEvent(reason);
                return true;
            }
            else
            {
                SpilWalletUtil.ResetWalletQueue(reason);
                return false;
			}
        }
		return false;
	}

	/// <summary>
	/// Same steps as PurchaseStatWithGold, but the cost comes from the diamond table and is taken
	/// with AddDiamonds.
	/// </summary>
	public bool PurchaseStatWithDiamonds(string identifier, int statNumber, string reason, string location)
	{
		
		PlayerCharacterUnlock playerChar = GetCharacterById(identifier);
		if (playerChar == null)
		{
			return false;
		}

		DataCharacter dataChar = DataSheet.Characters.GetCharacterById(identifier);
		if (dataChar == null)
		{
			return false;
		}

		int currentLevel = PlayerData.CharacterUnlocks.GetCurrentStatLevel(identifier, statNumber) + 1;
		int cost = GameController.DataSheet.StatUpgrades.GetDiamondCostForUpgrade(currentLevel);
		if(cost == int.MaxValue)
		{
			cost = 0;
		}
		int amount = 1;
		if (statNumber == 1)
		{
			amount += (int)playerChar.statOneUpgradeCounter;
		}
		if (statNumber == 2)
		{
			amount += (int)playerChar.statTwoUpgradeCounter;
		}
		if (statNumber == 3)
		{
			amount += (int)playerChar.statThreeUpgradeCounter;
		}
		
		bool didRemoveCurrency = PlayerData.Currencies.AddDiamonds(-cost, reason, location);
			
		if (didRemoveCurrency)
		{
			bool wasUnlocked = UnlockStatTo(identifier, statNumber, amount, reason, location);

            if(wasUnlocked)
            {
                SpilWalletUtil.SendWalletEvent(reason);
				return true;
			}
            else
            {
                SpilWalletUtil.ResetWalletQueue(reason);
                return false;
            }
        }
		return false;
	}

	/// <summary>
	/// Overwrites the chosen counter with statValue instead of adding to it. It returns false only
	/// when the character has no entry; an unknown stat number changes nothing, yet still queues
	/// the wallet event and returns true.
	/// </summary>
	public bool UnlockStatTo(string identifier, int statNumber, int statValue, string reason, string location)
	{
		
		PlayerCharacterUnlock playerChar = GetCharacterById(identifier);
		if (playerChar == null)
		{
			return false;
		}

		if (statNumber == 1)
		{
			playerChar.statOneUpgradeCounter = statValue;
		}
		else if (statNumber == 2)
		{
			playerChar.statTwoUpgradeCounter = statValue;
		}
		else if (statNumber == 3)
		{
			playerChar.statThreeUpgradeCounter = statValue;
		}

        SpilWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);

		return true;
	}

	/// <summary>
	/// Uses primary as the base and folds in every entry of secondary; entries match when both
	/// group and identifier are equal.
	/// </summary>
	public static PlayerCharacterUnlockModel Merge(PlayerCharacterUnlockModel primary, PlayerCharacterUnlockModel secondary)
	{
		// The result wraps primary's own list, so entries appended and counters raised below also
		// change primary. The obsolete pack flag is true if either side has it set.
		PlayerCharacterUnlockModel result = new PlayerCharacterUnlockModel(primary.playerCharacterUnlocks);
		result.iapAllCharacterPack = primary.iapAllCharacterPack || secondary.iapAllCharacterPack;
		for (int i = 0; i < secondary.playerCharacterUnlocks.Count; i++)
		{
			bool foundMatch = false;
			int j;
			for (j = 0; j < result.playerCharacterUnlocks.Count; j++)
			{
				if (result.playerCharacterUnlocks[j].group == secondary.playerCharacterUnlocks[i].group && result.playerCharacterUnlocks[j].identifier == secondary.playerCharacterUnlocks[i].identifier)
				{
					foundMatch = true;
					break;
				}
			}

			if (foundMatch)
			{
				// take best option
				PlayerCharacterUnlock local = result.playerCharacterUnlocks[j];
				PlayerCharacterUnlock server = secondary.playerCharacterUnlocks[i];

				// Counters can only rise in a merge: local 2 and server 4 for stat one give 4.
				// Other fields of the secondary entry are not used.
				local.statOneUpgradeCounter = Mathf.Max(local.statOneUpgradeCounter, server.statOneUpgradeCounter);
				local.statTwoUpgradeCounter = Mathf.Max(local.statTwoUpgradeCounter, server.statTwoUpgradeCounter);
				local.statThreeUpgradeCounter = Mathf.Max(local.statThreeUpgradeCounter, server.statThreeUpgradeCounter);
			}
			else
			{
				// add to result list
				result.playerCharacterUnlocks.Add(secondary.playerCharacterUnlocks[i]);

                // Characters found only in secondary are added as the same object, and a permanent
                // wallet event is queued for each under a fixed merge reason; nothing here sends
                // the queue.
                string identifier = secondary.playerCharacterUnlocks[i].identifier;
                SpilWalletUtil.QueueWalletInventoryEvent("Client-Server Merge", "Merge", identifier, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);
			}
		}

		return result;
	}
	
}

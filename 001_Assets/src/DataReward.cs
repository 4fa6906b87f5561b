/*
 * Represents a reward bundle as five currency amounts plus a comma-joined string of non-currency
 * prize ids. Bundles are built from plain values, from a single prize-wheel option, or from chest
 * rows. Building from chest rows checks the player's character and ride unlocks and adds a gold
 * compensation read from the settings sheet. The query methods read the non-zero amounts in a
 * fixed order: diamond, gold, ticket, xp, score, then the other prizes. They classify other-prize
 * ids by exact match or prefix and map reward types to icon resource paths.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using StringExt;

[Serializable]
public class DataReward {
	public ObscuredInt diamondAmount;
	public ObscuredInt goldAmount;
	public ObscuredInt ticketAmount;
	public ObscuredInt xpAmount;
	public ObscuredInt scoreAmount;
	public ObscuredString otherPrizes;

    /// <summary>
    /// These strings are both the type names read from sheet rows and the type names returned in
    /// SingleReward and by the type queries.
    /// </summary>
    public const string C_GOLD = "gold";
    public const string C_DIAMOND = "diamond";
    public const string C_TICKET = "ticket";
    public const string C_XP = "xp";
    public const string C_SCORE = "score";
    public const string C_QUESTIONMARK = "questionmark";
    public const string C_CHARACTER = "character";
    public const string C_RIDE = "ride";
    public const string C_TRACKPIECE = "trackpiece";
    public const string C_PRIZEWHEEL = "prizewheel";
    public const string C_PACK = "pack";
    public const string C_OTHER = "otherprizes";
    public const string C_TICKETREFILL = "ticket_refill";
    public const string C_UNLOCKALLWORLDS = "allworldsunlock";

    public const string C_DAILYCHALLENGELEAGUE = "dailychallengeleague";

	public DataReward() { }
	
	public DataReward(int diamond, int gold, int ticket, int xp, int score, string other) {
		diamondAmount = diamond;
        goldAmount = gold;
        ticketAmount = ticket;
        xpAmount = xp;
        scoreAmount = score;
        otherPrizes = other;
    }
	
	/// <summary>
	/// Sets only one field. A currency type fills its amount. Every other type, including the CH_,
	/// RI_ and PW_ prefixes, is stored unchanged in otherPrizes.
	/// </summary>
	public DataReward(PrizeWheelOptionData option) {
		if (option.type == C_DIAMOND) {
            diamondAmount = option.amount;
        } else if (option.type == C_GOLD) {
            goldAmount = option.amount;
        } else if (option.type == C_TICKET) {
            ticketAmount = option.amount;
        } else if (option.type == C_XP) {
            xpAmount = option.amount;
        } else if (option.type == C_SCORE) {
            scoreAmount = option.amount;
        } else if (option.type.StartsWithFast("CH_")) {
			otherPrizes = option.type;
        } else if (option.type.StartsWithFast("RI_")) {
			otherPrizes = option.type;
        } else if (option.type.StartsWithFast("PW_")) {
			otherPrizes = option.type;
		} else {
			otherPrizes = option.type;
        }
	}
	
	/// <summary>
	/// Sums currency rows into the amounts, so two gold rows of 20 and 30 give 50. Non-currency ids
	/// are appended to duplicatedRewards, each followed by ", ".
	/// </summary>
	public DataReward(List<DataChestRewardRow> rewards) {
		var duplicateCounter = 0;
		var duplicatedRewards = string.Empty;
		for (int j = 0; j < rewards.Count; ++j) {
			var x = rewards[j];
            if (x.type == C_DIAMOND) {
				diamondAmount += x.amount;
            } else if (x.type == C_GOLD) {
				goldAmount += x.amount;
            } else if (x.type == C_TICKET) {
				ticketAmount += x.amount;
            } else if (x.type == C_XP) {
				xpAmount += x.amount;
            } else if (x.type == C_SCORE) {
				scoreAmount += x.amount;
            } else if (x.type.StartsWithFast("CH_")) {
				// A character id is added to the prize list only when the player's unlocks return
				// null for it. Otherwise it is counted toward gold compensation.
				if (GameController.PlayerData.CharacterUnlocks.GetCharacterById(x.type) == null) {
					duplicatedRewards += x.type + ", ";
				} else {
					duplicateCounter += 1;
				}
            } else if (x.type.StartsWithFast("RI_")) {
                if (GameController.PlayerData.RideUnlocks.GetRideById(x.type) == null) {
                    duplicatedRewards += x.type + ", ";
                } else {
                    duplicateCounter += 1;
                }
            } else if (x.type.StartsWithFast("PW_")) {
				// Prize wheel ids and any unrecognised type are always added to the prize list,
				// with no unlock check.
				duplicatedRewards += x.type + ", ";
			} else {
				duplicatedRewards += x.type + ", ";
            }
        }
		
		// Strips the trailing ", ". A list holding only ", ", which comes from a single empty
		// type, is not longer than 2, so otherPrizes stays unset.
		if (duplicatedRewards.Length > 2) {
			otherPrizes = duplicatedRewards.Substring(0, duplicatedRewards.Length - 2);
        }

		int value = 0;
		// Example: rows gold 50, CH_a not yet unlocked, RI_b already unlocked, with the setting at
		// "100". The result is otherPrizes "CH_a" and goldAmount 50 + 100 × 1 = 150. A missing,
		// unparsable or non-positive setting adds nothing.
		var compensationAmountAsString = GameController.DataSheet.Settings.Get("chest_duplicate_gold_compensation");
		if (!string.IsNullOrEmpty(compensationAmountAsString) && int.TryParse(compensationAmountAsString, out value)) {
			if (value > 0) {
				goldAmount += value * duplicateCounter;
			}
		}
	}
	
	/// <summary>
	/// Returns true when exactly one of the six parts is set. A negative amount counts as set, and
	/// a bundle with gold and an other prize returns false.
	/// </summary>
	public bool IsSingleReward() {
		bool returnValue = false;
		var howManyHaveValue = 0;
		if (diamondAmount != 0) { howManyHaveValue += 1; }
		if (goldAmount != 0) { howManyHaveValue += 1; }
		if (ticketAmount != 0) { howManyHaveValue += 1; }
		if (xpAmount != 0) { howManyHaveValue += 1; }
		if (scoreAmount != 0) { howManyHaveValue += 1; }
		if (!string.IsNullOrEmpty(otherPrizes)) { howManyHaveValue += 1; }
		
		if (howManyHaveValue == 1) {
			returnValue = true;
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Returns the first non-zero amount, formatted, in diamond, gold, ticket, xp, score order. It
	/// never reads otherPrizes, so a bundle holding only other prizes returns null.
	/// </summary>
	public string GetSingleRewardAsString(string optionalFormat = "") {
		if (diamondAmount != 0) { return diamondAmount.ToString(optionalFormat); }
		if (goldAmount != 0) { return goldAmount.ToString(optionalFormat); }
		if (ticketAmount != 0) { return ticketAmount.ToString(optionalFormat); }
		if (xpAmount != 0) { return xpAmount.ToString(optionalFormat); }
		if (scoreAmount != 0) { return scoreAmount.ToString(optionalFormat); }
		return null;
	}

    /// <summary>
    /// Currency entries come first in that fixed order with their amounts as text. Each other-prize
    /// id follows, with its classified type and the id as the value.
    /// </summary>
    public List<SingleReward> CreateRewardCollection() {
        var rewards = new List<SingleReward>();
		if (diamondAmount != 0) { rewards.Add(new SingleReward(C_DIAMOND, diamondAmount.ToString())); }
        if (goldAmount != 0) { rewards.Add(new SingleReward(C_GOLD, goldAmount.ToString())); }
        if (ticketAmount != 0) { rewards.Add(new SingleReward(C_TICKET, ticketAmount.ToString())); }
        if (xpAmount != 0) { rewards.Add(new SingleReward(C_XP, xpAmount.ToString())); }
        if (scoreAmount != 0) { rewards.Add(new SingleReward(C_SCORE, scoreAmount.ToString())); }
		
		var listFromOtherPrizeString = GetAllSingleRewardsFromOtherPrizeString(otherPrizes);
		rewards.AddRange(listFromOtherPrizeString);
        return rewards;
    }
	
	/// <summary>
	/// Splits only when the string contains ", ". Example: "CH_a, RI_b" gives a character entry and
	/// a ride entry. "CH_a,RI_b" with no space is treated as one id and classified as a character.
	/// Null or empty input returns an empty list.
	/// </summary>
	public static List<SingleReward> GetAllSingleRewardsFromOtherPrizeString(string otherPrizes) {
		var returnValue = new List<SingleReward>();
		if (!string.IsNullOrEmpty(otherPrizes)) {
			var changableValue = otherPrizes;
			if (changableValue.Contains(", ")) {
				var split = changableValue.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				foreach (var splitItem in split) {
					// An entry made only of spaces trims to empty, and the single-prize helper
					// then returns null, which is still added to the list.
					var item = splitItem.Trim();
					var reward = GetSingleRewardFromOtherPrizeString(item);
					returnValue.Add(reward);
				}
			} else {
				var rewardEnded = GetSingleRewardFromOtherPrizeString(otherPrizes);
				returnValue.Add(rewardEnded);
			}
        }
		
		return returnValue;
	}
	
	/// <summary>
	/// The exact ticket_refill match is tested before the prefixes. Any non-empty id that matches
	/// none of them falls through to track piece.
	/// </summary>
	private static SingleReward GetSingleRewardFromOtherPrizeString(string otherPrize) {
		if (!string.IsNullOrEmpty(otherPrize)) {
			if (otherPrize == C_TICKETREFILL) { return new SingleReward(C_TICKETREFILL, otherPrize); }
			if (otherPrize.StartsWithFast("CH_")) { return new SingleReward(C_CHARACTER, otherPrize); }
			if (otherPrize.StartsWithFast("RI_")) { return new SingleReward(C_RIDE, otherPrize); }
			if (otherPrize.StartsWithFast("PW_")) { return new SingleReward(C_PRIZEWHEEL, otherPrize); }
			if (otherPrize.StartsWithFast("PACK_")) { return new SingleReward(C_PACK, otherPrize); }
			if (otherPrize.StartsWithFast("com.uphillrush.unlockallw")) { return new SingleReward(C_UNLOCKALLWORLDS, otherPrize); }
			if (otherPrize.StartsWithFast("DCL_")) { return new SingleReward(C_DAILYCHALLENGELEAGUE, otherPrize); }
			return new SingleReward(C_TRACKPIECE, otherPrize);
		}
		return null;
	}
	
	/// <summary>
	/// Currency amounts take priority. For other prizes, the whole joined string is classified, so
	/// "CH_a, RI_b" reports character from its first id. An empty bundle returns C_OTHER.
	/// </summary>
	public string GetSingleRewardType() {
		if (diamondAmount != 0) { return C_DIAMOND; }
		if (goldAmount != 0) { return C_GOLD; }
		if (ticketAmount != 0) { return C_TICKET; }
		if (xpAmount != 0) { return C_XP; }
		if (scoreAmount != 0) { return C_SCORE; }
		if (!string.IsNullOrEmpty(otherPrizes)) {
			if (otherPrizes == C_TICKETREFILL) { return C_TICKETREFILL; }
			if (otherPrizes.StartsWithFast("CH_")) { return C_CHARACTER; }
			if (otherPrizes.StartsWithFast("RI_")) { return C_RIDE; }
			if (otherPrizes.StartsWithFast("PW_")) { return C_PRIZEWHEEL; }
			if (otherPrizes.StartsWithFast("PACK_")) { return C_PACK; }
			if (otherPrizes.StartsWithFast("com.uphillrush.unlockallw")) { return C_UNLOCKALLWORLDS; }
			if (otherPrizes.StartsWithFast("DCL_")) { return C_DAILYCHALLENGELEAGUE; }
			return C_TRACKPIECE;
		}
		return C_OTHER;
	}

    public bool HasOtherPrize() {
        return !string.IsNullOrEmpty(otherPrizes);
    }

    /// <summary>
    /// Matching is a substring search over the whole joined string, not a comparison with each
    /// split entry.
    /// </summary>
    public bool HasOtherPrize(string identifier) {
        if (!HasOtherPrize()) {
            return false;
        }

        var unboxedValue = (string) otherPrizes;
        if (unboxedValue.Contains(identifier)) {
            return true;
        }

        //if it's a "whole group" award then it stays as ALL instead of an individual ID
        if (identifier.StartsWithFast("RI_") && unboxedValue.Contains("RI_ALL")) {
            return true;
        }

        if (identifier.StartsWithFast("CH_") && unboxedValue.Contains("CH_ALL")) {
            return true;
        }

        return false;
    }
	
	/// <summary>
	/// Same classification as GetSingleRewardType but ignores the currency amounts. It returns
	/// C_OTHER when there are no other prizes.
	/// </summary>
	public string GetOtherPrizeType() {
		if (!string.IsNullOrEmpty(otherPrizes)) {
			if (otherPrizes == C_TICKETREFILL) { return C_TICKETREFILL; }
			if (otherPrizes.StartsWithFast("CH_")) { return C_CHARACTER; }
			if (otherPrizes.StartsWithFast("RI_")) { return C_RIDE; }
			if (otherPrizes.StartsWithFast("PW_")) { return C_PRIZEWHEEL; }
			if (otherPrizes.StartsWithFast("PACK_")) { return C_PACK; }
			if (otherPrizes.StartsWithFast("com.uphillrush.unlockallw")) { return C_UNLOCKALLWORLDS; }
			if (otherPrizes.StartsWithFast("DCL_")) { return C_DAILYCHALLENGELEAGUE; }
			return C_TRACKPIECE;
		}
		return C_OTHER;
	}

    /// <summary>
    /// The type picks a folder template, and a null or unlisted type uses the General folder. The
    /// size fills {0} and param fills {1}. Example: (Small, "character", "CH_x") gives
    /// "GUI/Characters/Small/CH_x".
    /// </summary>
    public static string GetRewardIconPathByType(RewardManager.SpriteSize sprizeSize, string type, string param) {
        string returnValue = null;
		
		string imagePathsNamesSizesOrThings = null;
        if (type != null) {
            switch (type) {
                case C_GOLD:
                case C_DIAMOND:
                case C_TICKET:
                case C_XP:
                case C_SCORE:
                case C_PRIZEWHEEL:
                case C_QUESTIONMARK:
                case C_TICKETREFILL:
                case C_UNLOCKALLWORLDS:
                    returnValue = "GUI/General/{0}/{1}";
                    break;
                case C_CHARACTER:
                    returnValue = "GUI/Characters/{0}/{1}";
                    break;
                case C_RIDE:
                    returnValue = "GUI/Rides/{0}/{1}";
                    break;
                case C_TRACKPIECE:
                    returnValue = "GUI/Level Pieces/{0}/{1}";
                    break;
                default:
                    returnValue = "GUI/General/{0}/{1}";
                    break;
            }
        } else {
            returnValue = "GUI/General/{0}/{1}";
        }

        // These two types ignore the caller's param and use a fixed image name inside the General
        // folder.
        if (type == C_UNLOCKALLWORLDS) {
            param = "unlock_all_worlds";
        }

		if (type == C_PRIZEWHEEL) {
			param = C_PRIZEWHEEL;
		}
		
        // The variable is still null at this point, so the folder always comes from the sprite
        // size. Small maps to "Small" and every other size to "Large".
        if (string.IsNullOrEmpty(imagePathsNamesSizesOrThings)) {
            switch (sprizeSize) {
                case RewardManager.SpriteSize.Small:
                    imagePathsNamesSizesOrThings = "Small";
                    break;
                default:
                    imagePathsNamesSizesOrThings = "Large";
                    break;
            }
        }

        return string.Format(returnValue, imagePathsNamesSizesOrThings, param);
    }
}

/// <summary>
/// For currencies, rewardValue is the amount as text. For other prizes, it is the prize id itself.
/// </summary>
public class SingleReward {
    public string rewardType;
    public string rewardValue;

    public SingleReward(string type, string value) {
        rewardType = type;
        rewardValue = value;
    }
}

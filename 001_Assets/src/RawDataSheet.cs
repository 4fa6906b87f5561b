/*
 * Mirrors the raw sheet as one public list per section, each row a plain serializable class of
 * ints, strings, bools or floats. Nothing in this class fills the lists; ParsedDataSheet reads
 * them and converts each row into its typed counterpart. The three SheetVersion*Value properties
 * read row 0 of SheetVersion, so callers must check that list first.
 */
using System;
using System.Collections.Generic;

public class RawDataSheet
{
    /// <summary>
    /// Row 0 supplies the three version properties below, and ParsedDataSheet reads them only after
    /// checking that the list is non-null and non-empty.
    /// </summary>
    public List<RawSheetVersion> SheetVersion;
    public List<RawSheetRegions> SheetRegions;
    public List<RawDataWorld> Worlds;
    public List<RawDataLevel> Levels;
    public List<RawDataCharacter> Characters;
    public List<RawDataRide> Rides;
    public List<RawDataTrackPiece> TrackPieces;
    public List<RawGeneralData> General;
    public List<RawDataDestructable> Destructables;
    public List<RawDataStunt> Stunts;
    public List<RawDataSetting> Settings;
    public List<RawDataCooldownTime> CooldownTimes;
    public List<RawDataCreatorPart> CreatorParts;
    public List<RawAchievementsData> Achievements;
    public List<RawPrizeWheelData> PrizeWheel;
    public List<RawUserLevelsData> UserLevels;
    public List<RawDataPowerup> Powerups;
    public List<RawDataStoreItem> StoreItems;
    /// <summary>
    /// ParsedDataSheet maps this section to its IAPPacks model.
    /// </summary>
    public List<RawDataIAPPack> Packs;
    public List<RawDataStatUpgrade> StatUpgrades;
    /// <summary>
    /// ParsedDataSheet builds one DataMonthlyLoginModel from these two lists together, even when
    /// either or both are null.
    /// </summary>
    public List<RawMonthlyLoginData> MonthlyLoginEven;
    public List<RawMonthlyLoginData> MonthlyLoginOdd;
    /// <summary>
    /// ParsedDataSheet uses only the first row of this list, for UCLevelBounds.
    /// </summary>
    public List<RawDataLevelBounds> UserLevelCreation;
    public List<RawDataChestRewardRow> Chests;
    public List<RawDailyChallengeRewardData> DailyChallengeRewards;
    public List<RawDailyChallengeLeaguesData> DailyChallengeLeagues;

    /// <summary>
    /// These properties have no guard: a null SheetVersion throws NullReferenceException and an
    /// empty one throws ArgumentOutOfRangeException.
    /// </summary>
    public int SheetVersionValue => SheetVersion[0].versionnumber;
    public string GameVersionValue => SheetVersion[0].gameversion;
    public string IdentifierValue => SheetVersion[0].identifier;

    /// <summary>
    /// Besides two identifier strings, carries the reward columns diamondAmount through
    /// otherPrizes, the same six that RawUserLevelsData, RawGeneralData and RawMonthlyLoginData
    /// carry.
    /// </summary>
    [Serializable]
    public class RawAchievementsData
    {
        public int id;
        public string name;
        public string gameCenterIdentifier;
        public string googlePlayIdentifier;
        public int diamondAmount;
        public int goldAmount;
        public int ticketAmount;
        public int xpAmount;
        public int scoreAmount;
        public string otherPrizes;
    }

    /// <summary>
    /// Holds eight numbered option slots, o1 to o8, each a type string with an int amount and an
    /// int weight; DataPrizeWheel receives the whole row.
    /// </summary>
    [Serializable]
    public class RawPrizeWheelData
    {
        public int id;
        public string spinIdentifier;
        public string o1Type;
        public int o1Amount;
        public int o1Weight;
        public string o2Type;
        public int o2Amount;
        public int o2Weight;
        public string o3Type;
        public int o3Amount;
        public int o3Weight;
        public string o4Type;
        public int o4Amount;
        public int o4Weight;
        public string o5Type;
        public int o5Amount;
        public int o5Weight;
        public string o6Type;
        public int o6Amount;
        public int o6Weight;
        public string o7Type;
        public int o7Amount;
        public int o7Weight;
        public string o8Type;
        public int o8Amount;
        public int o8Weight;
    }

    /// <summary>
    /// DataUserLevel passes the reward columns to DataReward in this field order: diamond, gold,
    /// ticket, xp, score, then otherPrizes.
    /// </summary>
    [Serializable]
    public class RawUserLevelsData
    {
        public int level;
        public int requiredXp;
        public int maxTickets;
        public int diamondAmount;
        public int goldAmount;
        public int ticketAmount;
        public int xpAmount;
        public int scoreAmount;
        public string otherPrizes;
    }

    [Serializable]
    public class RawGeneralData
    {
        public string identifier;
        public int diamondAmount;
        public int goldAmount;
        public int ticketAmount;
        public int xpAmount;
        public int scoreAmount;
        public string otherPrizes;
	}

    /// <summary>
    /// Links a league string and a minimumRank to maximumRank pair to a reward. Unlike the other
    /// reward rows, it has no ticket or score column.
    /// </summary>
    [Serializable]
    public class RawDailyChallengeRewardData
    {
        public string league;
        public int minimumRank;
        public int maximumRank;
        public int diamondAmount;
        public int goldAmount;
        public int xpAmount;
        public string otherPrizes;
    }

    [Serializable]
    public class RawDailyChallengeLeaguesData
    {
        public string identifier;
        public string league;
        public string localizationIdentifier;
        public int unlockedAtLevel;
    }

    /// <summary>
    /// One row per day value; MonthlyLoginEven and MonthlyLoginOdd share this row type.
    /// </summary>
    [Serializable]
    public class RawMonthlyLoginData
    {
        public int day;
        public int diamondAmount;
        public int goldAmount;
        public int ticketAmount;
        public int xpAmount;
        public int scoreAmount;
        public string otherPrizes;
    }

    [Serializable]
    public class RawSheetVersion
    {
		public int versionnumber;
		public string gameversion;
		public string identifier;
	}

    [Serializable]
    public class RawSheetRegions
    {
        public string sheetIdentifier;
        public string languageIdentifier;
    }
    
    [Serializable]
    public class RawDataWorld
    {
        public int id;
        public string worldName;
        public bool isAvailable;
    }
    
	/// <summary>
	/// worldId is a plain int with no enforced link to the Worlds rows. The three star score
	/// thresholds and the six ride and character stat values are all ints.
	/// </summary>
	[Serializable]
	public class RawDataLevel
	{
		public int id;
	    public int worldId;
		public string levelName;
		public int levelsToPlay;
	    public int ticketCost;
		public int star1ScoreRequired;
		public int star2ScoreRequired;
		public int star3ScoreRequired;
		public bool playableInWeb;
		public bool isBonusLevel;
        public bool isEndlessLevel;
		public int rideAcceleration;
		public int rideStrength;
        public int rideSpeed;
		public int characterBalance;
		public int characterBoost;
		public int characterSpecial;
		public string recommendedRide;
		public string recommendedCharacter;
		public string recommendedMale;
		public string recommendedFemale;
	}

	/// <summary>
	/// Character and ride rows share a layout: id, identifier, group, a name, three starting stats,
	/// diamond and gold costs, gold unlock level, four flags, an IAP string and packId. Only the
	/// stat names differ, and characters have an extra sex column.
	/// </summary>
	[Serializable]
    public class RawDataCharacter
    {
		public int id;
		public string identifier;
		public int group;
		public string characterName;
		public string sex;
		public int startingBalance;
		public int startingBoost;
		public int startingSpecial;
		public int diamondCost;
		public int goldCost;
		public int goldUnlockLevel;
		public bool available;
		public bool playableInWeb;
		public bool isOnSale;
		public bool unlockableByVideo;
        public string iap;
	    public int packId;
    }

    [Serializable]
    public class RawDataRide
    {
		public int id;
		public string identifier;
		public int group;
		public string rideName;
		public int startingAcceleration;
		public int startingSpeed;
		public int startingStrength;
		public int diamondCost;
		public int goldCost;
		public int goldUnlockLevel;
		public bool available;
		public bool playableInWeb;
		public bool isOnSale;
		public bool unlockableByVideo;
        public string iap;
        public int packId;
    }

    /// <summary>
    /// Plain counterpart of DataTrackPiece, which copies all four columns into obscured fields.
    /// </summary>
    [Serializable]
    public class RawDataTrackPiece
    {
        public string identifier;
        public bool unlockedAtStart;
        public bool unlockable;
        public int amount;
    }

    /// <summary>
    /// Shares identifier, nameReadabilityOnly and score with RawDataStunt and adds a
    /// strengthToBreak int.
    /// </summary>
    [Serializable]
    public class RawDataDestructable
    {
        public string identifier;
        public string nameReadabilityOnly;
        public int strengthToBreak;
        public int score;
    }

    [Serializable]
    public class RawDataStunt
    {
        public string identifier;
        public string nameReadabilityOnly;
        public int score;
    }

    /// <summary>
    /// Both key and value are strings; nothing in this class converts value to a typed setting.
    /// </summary>
    [Serializable]
    public class RawDataSetting
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// Each cooldown is a whole number of seconds stored against an identifier.
    /// </summary>
    [Serializable]
    public class RawDataCooldownTime
    {
        public string identifier;
        public int timeInSeconds;
    }

    [Serializable]
    public class RawDataCreatorPart
    {
        public int id;
        public string levelName;
        public int unlockLevel;
    }
    
    [Serializable]
    public class RawDataPowerup
    {
        public string identifier;
        public string type;
        public string nameTranslationKey;
        public int diamondCost;
        public bool isConsumable;
        public int amount;
        public string saleBanner;
    }
    
    /// <summary>
    /// Column-for-column source of DataStoreItem, which copies all eleven fields.
    /// </summary>
    [Serializable]
    public class RawDataStoreItem
    {
        public int id;
        public string category;
        public string name;
        public int value;
        public string description;
        public int costDiamonds;
        public int costGold;
        public string iap;
        public string limitedOfferIap;
        public string limitedOfferKey;
        public string discount;
    }
    
    /// <summary>
    /// iapOldPrice and discount are strings rather than numbers, and packPreviewLevels is a single
    /// string column.
    /// </summary>
    [Serializable]
    public class RawDataIAPPack
    {
        public int id;
        public string category;
        public string titleLocalizationKey;
        public string iap;
        public string iapOldPrice;
        public string packRewardKey;
        public bool display;
        public string discount;
        public bool excludeFreeAwardCheck;
        public bool shouldShowBanner;
        public int bannerAmountValue;
        public string limitedOfferKey;
        public string limitedOfferIap;
        public bool disableIfTimeIsOver;
        public bool highlightCell;
        public string genderSpecific;
        public string flavorTextKey;
        public string ribbonTextKey;
        public string packPreviewLevels;
    }

    /// <summary>
    /// One row per upgradeStep, with diamond and gold costs followed by a group for each of six
    /// stats. Each group holds float values paired with Visual floats and ends with an IsAdvideo
    /// flag. Boost and special carry two value pairs; balance, acceleration, speed and strength
    /// carry one.
    /// </summary>
    [Serializable]
    public class RawDataStatUpgrade
    {
        public int upgradeStep;
        public int diamondCost;
        public int goldCost;

        public float balance1;
        public float balance1Visual;
        public bool balanceIsAdvideo;

        public float boost1;
        public float boost1Visual;
        public float boost2;
        public float boost2Visual;
        public bool boostIsAdvideo;

        public float special1;
        public float special1Visual;
        public float special2;        public float special2Visual;
        public bool specialIsAdvideo;

        public float acceleration1;
        public float acceleration1Visual;
        public bool accelerationIsAdvideo;

        public float speed1;
        public float speed1Visual;
        public bool speedIsAdvideo;

        public float strength1;
        public float strength1Visual;
        public bool strengthIsAdvideo;
    }

    /// <summary>
    /// Holds integer minX, minY, maxX and maxY bounds plus maxPieces; ParsedDataSheet wraps at most
    /// one such row in DataLevelBounds.
    /// </summary>
    [Serializable]
    public class RawDataLevelBounds
    {
        public int minX;
        public int minY;
        public int maxX;
        public int maxY;
        public int maxPieces;
    }

    /// <summary>
    /// A type string followed by six int columns: amount, time, race, bronze, silver and gold.
    /// </summary>
    [Serializable]
    public class RawDataChestRewardRow
    {
        public string type;
        public int amount;
        public int time;
        public int race;
        public int bronze;
        public int silver;
        public int gold;
    }
}

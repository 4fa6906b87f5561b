/*
 * Converts a RawDataSheet into typed models, one per sheet section, in a single constructor pass.
 * Version fields come from the first SheetVersion row when it exists. Most sections follow one
 * pattern: if the raw list is not null, each raw row is wrapped in its typed Data class in the
 * same order, and the resulting list is handed to that section's model. A section whose raw list
 * is null leaves its model field null, but monthly login data is built in every case. The
 * parameterless constructor leaves every field at its default.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class ParsedDataSheet
{
	/// <summary>
	/// Set to -1 by the parsing constructor when the raw sheet has no version row; stays 0 after
	/// the parameterless constructor.
	/// </summary>
	public int versionNumber;
	public string gameVersion;
	/// <summary>
	/// Copied from the version row's identifier, or string.Empty when there is no version row.
	/// </summary>
	public string identifier;

    /// <summary>
    /// Each section model stays null when its raw list was null. The exceptions are
    /// MonthlyLoginData, which the parsing constructor always sets, and UCLevelBounds, which also
    /// needs at least one raw row.
    /// </summary>
    public DataWorldModel Worlds;
	public DataLevelModel Levels;
	public DataCharacterModel Characters;
	public DataRideModel Rides;
	public DataTrackPieceModel TrackPieces;
	public DataGeneralModel General;
    public DataDestructableModel Destructables;
    public DataStuntModel Stunts;
    public DataSettingsModel Settings;
    public DataCooldownTimesModel CooldownTimes;
	public DataCreatorPartModel CreatorParts;
    public DataAchievementModel Achievements;
    public DataPrizeWheelModel PrizeWheel;
    public DataUserLevelModel UserLevels;
    public DataPowerupsModel Powerups;
    public DataStoreItemModel StoreItems;
    public DataIAPPackModel IAPPacks;
    public DataStatUpgradeModel StatUpgrades;
    public DataMonthlyLoginModel MonthlyLoginData;
    public DataLevelBounds UCLevelBounds;
    public DataChestModel Chests;
    public DataDailyChallengeRewardModel DailyChallengeRewards;
    public DataDailyChallengeLeaguesModel DailyChallengeLeagues;

	/// <summary>
	/// Leaves versionNumber at 0 and the strings and every model at null.
	/// </summary>
	public ParsedDataSheet()
	{
	}

	/// <summary>
	/// rawDataSheet must not be null, because the first statement reads its SheetVersion field.
	/// </summary>
	public ParsedDataSheet(RawDataSheet rawDataSheet)
	{
		// The SheetVersion*Value properties index row 0 and would throw on a null or empty list,
		// so this check comes first. Example: with SheetVersion = [], the result is versionNumber
		// -1, gameVersion "0.0.0" and an empty identifier.
		if (rawDataSheet.SheetVersion != null && rawDataSheet.SheetVersion.Count > 0)
		{
			versionNumber = rawDataSheet.SheetVersionValue;
			gameVersion = rawDataSheet.GameVersionValue;
			identifier = rawDataSheet.IdentifierValue;
		}
		else
		{
			versionNumber = -1;
			gameVersion = "0.0.0";
			identifier = string.Empty;
		}

		// A null raw list skips this whole block and leaves Worlds null. An empty but non-null
		// list still yields a model, only over zero rows. Rows keep the raw sheet's order.
		List<DataWorld> worldData;
        if (rawDataSheet.Worlds != null)
        {
            worldData = new List<DataWorld>();
            for (int i = 0; i < rawDataSheet.Worlds.Count; i++)
            {
                worldData.Add(new DataWorld(rawDataSheet.Worlds[i]));
            }
            Worlds = new DataWorldModel(worldData);
        }

        // Levels are converted whether or not Worlds was, and nothing here checks that a level's
        // worldId matches any converted world.
        List<DataLevel> levelData;
		if (rawDataSheet.Levels != null)
		{
			levelData = new List<DataLevel>();
			for (int i = 0; i < rawDataSheet.Levels.Count; i++)
			{
				levelData.Add(new DataLevel(rawDataSheet.Levels[i]));
			}
			Levels = new DataLevelModel(levelData);
		}

		List<DataCharacter> characterData;
		if (rawDataSheet.Characters != null)
		{
			characterData = new List<DataCharacter>();
			for (int i = 0; i < rawDataSheet.Characters.Count; i++)
			{
				characterData.Add(new DataCharacter(rawDataSheet.Characters[i]));
			}
			Characters = new DataCharacterModel(characterData);
		}

		List<DataRide> rideData;
		if (rawDataSheet.Rides != null)
		{
			rideData = new List<DataRide>();
			for (int i = 0; i < rawDataSheet.Rides.Count; i++)
			{
				rideData.Add(new DataRide(rawDataSheet.Rides[i]));
			}
			Rides = new DataRideModel(rideData);
		}

		List<DataTrackPiece> trackPieceData;
		if (rawDataSheet.TrackPieces != null)
		{
			trackPieceData = new List<DataTrackPiece>();
			for (int i = 0; i < rawDataSheet.TrackPieces.Count; i++)
			{
				trackPieceData.Add(new DataTrackPiece(rawDataSheet.TrackPieces[i]));
			}
			TrackPieces = new DataTrackPieceModel(trackPieceData);
		}

        List<DataDestructable> destructableData;
        if (rawDataSheet.Destructables != null)
        {
            destructableData = new List<DataDestructable>();
            for (int i = 0; i < rawDataSheet.Destructables.Count; i++)
            {
                destructableData.Add(new DataDestructable(rawDataSheet.Destructables[i]));
            }
            Destructables = new DataDestructableModel(destructableData);
        }

        List<DataStunt> stuntData;
        if (rawDataSheet.Stunts != null)
        {
            stuntData = new List<DataStunt>();
            for (int i = 0; i < rawDataSheet.Stunts.Count; i++)
            {
                stuntData.Add(new DataStunt(rawDataSheet.Stunts[i]));
            }
            Stunts = new DataStuntModel(stuntData);
        }

        List<DataSetting> settingData;
        if (rawDataSheet.Settings != null)
        {
            settingData = new List<DataSetting>();
            for (int i = 0; i < rawDataSheet.Settings.Count; i++)
            {
                settingData.Add(new DataSetting(rawDataSheet.Settings[i]));
            }
            Settings = new DataSettingsModel(settingData);
        }

        List<DataCooldownTime> cooldownTimesData;
        if (rawDataSheet.CooldownTimes != null)
        {
            cooldownTimesData = new List<DataCooldownTime>();
            for (int i = 0; i < rawDataSheet.CooldownTimes.Count; i++)
            {
                cooldownTimesData.Add(new DataCooldownTime(rawDataSheet.CooldownTimes[i]));
            }
            CooldownTimes = new DataCooldownTimesModel(cooldownTimesData);
        }

		List<DataCreatorPart> creatorPartData;
		if (rawDataSheet.CreatorParts != null)
		{
			creatorPartData = new List<DataCreatorPart>();
			for (int i = 0; i < rawDataSheet.CreatorParts.Count; i++)
			{
				creatorPartData.Add(new DataCreatorPart(rawDataSheet.CreatorParts[i]));
			}
			CreatorParts = new DataCreatorPartModel(creatorPartData);
		}

        List<DataPowerup> powerupData;
        if (rawDataSheet.Powerups != null)
        {
            powerupData = new List<DataPowerup>();
            for (int i = 0; i < rawDataSheet.Powerups.Count; i++)
            {
                powerupData.Add(new DataPowerup(rawDataSheet.Powerups[i]));
            }
            Powerups = new DataPowerupsModel(powerupData);
        }
        
        List<DataStoreItem> storeItemsData;
        if (rawDataSheet.StoreItems != null)
        {
            storeItemsData = new List<DataStoreItem>();
            for (int i = 0; i < rawDataSheet.StoreItems.Count; i++)
            {
                storeItemsData.Add(new DataStoreItem(rawDataSheet.StoreItems[i]));
            }
            StoreItems = new DataStoreItemModel(storeItemsData);
        }

        // The raw section is named Packs; its rows become DataIAPPack entries stored in IAPPacks.
        List<DataIAPPack> iapPackData;
        if (rawDataSheet.Packs != null)
        {
            iapPackData = new List<DataIAPPack>();
            for (int i = 0; i < rawDataSheet.Packs.Count; i++)
            {
                iapPackData.Add(new DataIAPPack(rawDataSheet.Packs[i]));
            }
            IAPPacks = new DataIAPPackModel(iapPackData);
        }
        
        List<DataStatUpgrade> statUpgradeData;
        if (rawDataSheet.StatUpgrades != null)
        {
            statUpgradeData = new List<DataStatUpgrade>();
            for (int i = 0; i < rawDataSheet.StatUpgrades.Count; i++)
            {
                statUpgradeData.Add(new DataStatUpgrade(rawDataSheet.StatUpgrades[i]));
            }
            StatUpgrades = new DataStatUpgradeModel(statUpgradeData);
        }

        // Because order is preserved, if two achievement rows share an id,
        // DataAchievementModel.GetById returns the one that came first in the raw sheet.
        List<DataAchievement> achievementData;
        if (rawDataSheet.Achievements != null)
        {
            achievementData = new List<DataAchievement>();
            for (int i = 0; i < rawDataSheet.Achievements.Count; i++)
            {
                achievementData.Add(new DataAchievement(rawDataSheet.Achievements[i]));
            }
            Achievements = new DataAchievementModel(achievementData);
        }

        List<DataPrizeWheel> prizeWheelData;
        if (rawDataSheet.PrizeWheel != null)
        {
            prizeWheelData = new List<DataPrizeWheel>();
            for (int i = 0; i < rawDataSheet.PrizeWheel.Count; i++)
            {
                var data = new DataPrizeWheel(rawDataSheet.PrizeWheel[i]);
                prizeWheelData.Add(data);
            }
            PrizeWheel = new DataPrizeWheelModel(prizeWheelData);
        }

        // Each row's reward columns are wrapped into a DataReward inside the DataUserLevel
        // constructor, so a level and its reward stay together.
        List<DataUserLevel> userLevelsData;
        if (rawDataSheet.UserLevels != null)
        {
            userLevelsData = new List<DataUserLevel>();
            for (int i = 0; i < rawDataSheet.UserLevels.Count; i++)
            {
                DataUserLevel data = new DataUserLevel(rawDataSheet.UserLevels[i]);
                userLevelsData.Add(data);
            }
            UserLevels = new DataUserLevelModel(userLevelsData);
        }

        List<DataGeneral> generalData;
        if (rawDataSheet.General != null)
        {
            generalData = new List<DataGeneral>();
            for (int i = 0; i < rawDataSheet.General.Count; i++)
            {
                var data = new DataGeneral(rawDataSheet.General[i]);
                generalData.Add(data);
            }
            General = new DataGeneralModel(generalData);
        }

        // Here the list is declared inside the null check, but the outcome is the same as above:
        // no raw list means no model.
        if (rawDataSheet.DailyChallengeRewards != null)
        {
            List<DataDailyChallengeReward> dailyChallengeRewardsData = new List<DataDailyChallengeReward>();

            for (int i = 0; i < rawDataSheet.DailyChallengeRewards.Count; i++)
            {
                DataDailyChallengeReward data = new DataDailyChallengeReward(rawDataSheet.DailyChallengeRewards[i]);
                dailyChallengeRewardsData.Add(data);
            }

            DailyChallengeRewards = new DataDailyChallengeRewardModel(dailyChallengeRewardsData);
        }

        if (rawDataSheet.DailyChallengeLeagues != null)
        {
            List<DataDailyChallengeLeagues> dailyChallengeLeaguesData = new List<DataDailyChallengeLeagues>();

            for (int i = 0; i < rawDataSheet.DailyChallengeLeagues.Count; i++)
            {
                DataDailyChallengeLeagues data = new DataDailyChallengeLeagues(rawDataSheet.DailyChallengeLeagues[i]);
                dailyChallengeLeaguesData.Add(data);
            }

            DailyChallengeLeagues = new DataDailyChallengeLeaguesModel(dailyChallengeLeaguesData);
        }

        // Both lists are created before either raw section is read, so the model always gets two
        // non-null lists. For example, if both raw sections are null, the model holds two empty
        // lists.
        List<DataMonthlyLogin> monthlyLoginEvenData = new List<DataMonthlyLogin>();
        List<DataMonthlyLogin> monthlyLoginOddData = new List<DataMonthlyLogin>();
        if (rawDataSheet.MonthlyLoginOdd != null)
        {
            for (int i = 0; i < rawDataSheet.MonthlyLoginOdd.Count; i++)
            {
                var data = new DataMonthlyLogin(rawDataSheet.MonthlyLoginOdd[i]);
                monthlyLoginEvenData.Add(data);
            }
        }

        if (rawDataSheet.MonthlyLoginEven != null)
        {
            for (int i = 0; i < rawDataSheet.MonthlyLoginEven.Count; i++)
            {
                var data = new DataMonthlyLogin(rawDataSheet.MonthlyLoginEven[i]);
                monthlyLoginOddData.Add(data);
            }
        }

        // This runs unconditionally, so MonthlyLoginData is never null after this constructor,
        // unlike the other models.
        MonthlyLoginData = new DataMonthlyLoginModel(monthlyLoginEvenData, monthlyLoginOddData);

        // Only the first UserLevelCreation row is used and any further rows are ignored. A null or
        // empty section leaves UCLevelBounds null.
        if (rawDataSheet.UserLevelCreation != null && rawDataSheet.UserLevelCreation.Count > 0)
        {
            UCLevelBounds = new DataLevelBounds(rawDataSheet.UserLevelCreation[0]);
        }

        // Chests is the last section converted; a null list leaves Chests null, the same as the
        // other sections.
        if (rawDataSheet.Chests != null)
        {
            List<DataChestRewardRow> chestRewards = new List<DataChestRewardRow>();
            for (int i = 0; i < rawDataSheet.Chests.Count; i++)
            {
                var data = new DataChestRewardRow(rawDataSheet.Chests[i]);
                chestRewards.Add(data);
            }

            Chests = new DataChestModel(chestRewards);
        }
    }
}

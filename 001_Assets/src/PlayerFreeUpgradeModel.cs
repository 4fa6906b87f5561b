using System;
using UnityEngine;
using System.Collections.Generic;
using StringExt;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerFreeUpgradeModel
{
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    private const int C_LowestLevelFree = 3;
    private const int C_HighestLevelFree = 5;
    private const int C_FreeUpgradesPerDay = 5;

    public FreeUpgradeData currentFreeUpgrade = null;
    public ObscuredInt FreeUpgradesLeftToday = C_FreeUpgradesPerDay;
    public List<string> givenUpgradesToday = new List<string>();
    public DateTime freeUpgradeResetTimeStamp = new DateTime();

    public PlayerFreeUpgradeModel()
    {

    }

    [Serializable]
    public class FreeUpgradeData
    {
        public string identifier;
        public int statNumber;

        public FreeUpgradeData()
        {

        }

        public FreeUpgradeData(string identifier, int statNumber)
        {
            this.identifier = identifier;
            this.statNumber = statNumber;
        }
    }

    public bool IsCurrentFreeStatUpgrade(string identifier, int statNumber)
    {
        CheckResetFreeUpgrades();

        if (currentFreeUpgrade == null || String.IsNullOrEmpty(currentFreeUpgrade.identifier))
        {
            currentFreeUpgrade = SelectRandomFreeUpgrade();
            if (currentFreeUpgrade == null)
            {
                return false;
            }
        }

        if (currentFreeUpgrade.identifier != identifier || currentFreeUpgrade.statNumber != statNumber)
        {
            return false;
        }

        // Make Sure the stat still meets the requirements: for example. if a user levels a stat past level
        // 5 before consuming the free upgrade, we want to replace the next stat pointed for free upgrade
        if (!MeetsStatLevelRequirements(currentFreeUpgrade.identifier, currentFreeUpgrade.statNumber))
        {
            // Return False for this push so player can upgrade without reset
            ReplaceCurrentFreeStat();
            
            return false;
        }

        return true;
    }

    public void CheckResetFreeUpgrades()
    {
        // If the reset time stamp has passed it may be time to reset
        if (freeUpgradeResetTimeStamp < DateTime.Now)
        {
            // If it is a new day then reset the daily limit and pick a new free upgrade
            if(freeUpgradeResetTimeStamp.Date != DateTime.Now.Date)
            {
                FreeUpgradesLeftToday = C_FreeUpgradesPerDay;
                freeUpgradeResetTimeStamp = DateTime.Now;
                givenUpgradesToday.Clear(); // Only one free upgrade per character/ride upgraded per day
                currentFreeUpgrade = SelectRandomFreeUpgrade();
            }
        }
    }

    private bool MeetsStatLevelRequirements(string identifier, int statNumber)
    {
        // Get Current Level Of Stat
        int statLevel = 0;
        if (identifier.StartsWithFast("CH_"))
            statLevel = PlayerData.CharacterUnlocks.GetCurrentStatLevel(identifier, statNumber);
        else
            statLevel = PlayerData.RideUnlocks.GetCurrentStatLevel(identifier, statNumber);

        // Not a valid stat
        if (statLevel == 0)
        {
            return false;
        }

        // Check Bounds
        if (statLevel < C_LowestLevelFree || statLevel > C_HighestLevelFree)
        {
            return false;
        }

        return true;
    }


    private void ReplaceCurrentFreeStat()
    {
        ConsomeFreeUpgrade();
        currentFreeUpgrade = SelectRandomFreeUpgrade();
    }

    private FreeUpgradeData SelectRandomFreeUpgrade()
    {
        if(FreeUpgradesLeftToday <= 0)
            return null;

        FreeUpgradeData nextFreeUpgrade = GetRandomFreeUpgrade();
        if (nextFreeUpgrade != null)
        {
            FreeUpgradesLeftToday--;
        }

        return nextFreeUpgrade;
    }

    private FreeUpgradeData GetRandomFreeUpgrade()
    {
        List<FreeUpgradeData> possibleUpgrades = new List<FreeUpgradeData>();

        // Check Character Unlocks
        for (int i = 0; i < PlayerData.CharacterUnlocks.playerCharacterUnlocks.Count; i++)
        {
            string characterId = PlayerData.CharacterUnlocks.playerCharacterUnlocks[i].identifier;
            if (String.IsNullOrEmpty(characterId) || givenUpgradesToday.Contains(characterId))
                continue;

            // Check Stat 1
            if (MeetsStatLevelRequirements(characterId, 1))
            {
                possibleUpgrades.Add(new FreeUpgradeData(characterId, 1));
            }

            // Check Stat 2
            if (MeetsStatLevelRequirements(characterId, 2))
            {
                possibleUpgrades.Add(new FreeUpgradeData(characterId, 2));
            }

            // Check Stat 3
            if (MeetsStatLevelRequirements(characterId, 3))
            {
                possibleUpgrades.Add(new FreeUpgradeData(characterId, 3));
            }
        }

        // Check Ride Unlocks
        for (int i = 0; i < PlayerData.RideUnlocks.playerRideUnlocks.Count; i++)
        {
            string rideId = PlayerData.RideUnlocks.playerRideUnlocks[i].identifier;

            if (String.IsNullOrEmpty(rideId) || givenUpgradesToday.Contains(rideId))
                continue;

            // Check Stat 1
            if (MeetsStatLevelRequirements(rideId, 1))
            {
                possibleUpgrades.Add(new FreeUpgradeData(rideId, 1));
            }

            // Check Stat 2
            if (MeetsStatLevelRequirements(rideId, 2))
            {
                possibleUpgrades.Add(new FreeUpgradeData(rideId, 2));
            }

            // Check Stat 3
            if (MeetsStatLevelRequirements(rideId, 3))
            {
                possibleUpgrades.Add(new FreeUpgradeData(rideId, 3));
            }
        }

        if (possibleUpgrades.Count == 0)
        {
            return null;
        }

        int firstIndex = UnityEngine.Random.Range(0, possibleUpgrades.Count);
        return possibleUpgrades[firstIndex];
    }

    public bool ConsomeFreeUpgrade()
    {
        if(currentFreeUpgrade == null)
        {
            return false;
        }

        // Save the character or ride name so another stat in that character/ride cannot be consomed today
        givenUpgradesToday.Add(currentFreeUpgrade.identifier);

        // Null current free upgrade after consomed
        currentFreeUpgrade = null;

        return true;
    }

    public static PlayerFreeUpgradeModel Merge(PlayerFreeUpgradeModel primary, PlayerFreeUpgradeModel secondary)
    {
        return primary;
    }
}

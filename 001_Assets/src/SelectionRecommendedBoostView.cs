/*
 * GetTotalDiamondCost and OnBuyButtonClick walk the same three stats by the same rules. The
 * character counts only when onlyUseRide is false and the selected character is owned; the ride
 * counts only when it is owned. Each short stat costs the sum of the per-level diamond prices from
 * its current level up to the recommendation for PlayerData.selectedLevelIndex. Buying spends the
 * diamonds first, then sets each short stat's counter so it reaches its recommended level, saves,
 * and calls onHasBought. Selections, levels and recommendations are read again on every call, so
 * nothing is cached between Show and a click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offered before a level starts when the selected ride (and, unless only the ride counts, the
/// selected character) is below the level's recommended stats: one diamond price raises every
/// stat that is short to the recommended level. Not enough diamonds hands the price to the
/// not-enough-diamonds callback; "no thanks" starts anyway and closing does not.
/// </summary>
public sealed class SelectionRecommendedBoostView : BoostView
{
    [SerializeField] private Text textDiamondCost;
    [SerializeField] private GameObject objectCharacterStats;
    [SerializeField] private StatUpgradeDescription[] characterStats = new StatUpgradeDescription[0];
    [SerializeField] private StatUpgradeDescription[] rideStats = new StatUpgradeDescription[0];

    private const string Location = "Recommended Boost";

    private bool onlyUseRide;
    private Action onHasBought;
    private Action<int> onNotEnoughDiamonds;
    private Action<bool> onNoThanks;

    public void Show(bool onlyUseRideAsRecommendedStat, Action onHasBought, Action<int> onNotEnoughDiamonds, Action<bool> onNoThanks)
    {
        onlyUseRide = onlyUseRideAsRecommendedStat;
        this.onHasBought = onHasBought;
        this.onNotEnoughDiamonds = onNotEnoughDiamonds;
        this.onNoThanks = onNoThanks;

        UpdateValues();
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        StartCoroutine(ShowRoutine());
    }

    public void OnBuyButtonClick()
    {
        int cost = GetTotalDiamondCost();
        if (!PlayerData.Currencies.HasEnoughDiamondsForValue(cost))
        {
            if (onNotEnoughDiamonds != null)
            {
                onNotEnoughDiamonds(cost);
            }
            return;
        }
        // A negative amount spends diamonds; if AddDiamonds reports failure, nothing is upgraded.
        if (!PlayerData.Currencies.AddDiamonds(-cost, SpilWalletUtil.Reason_ItemUpgrade, Location))
        {
            return;
        }

        // Stats 1 to 3 are balance, boost and special for characters, and acceleration, speed and
        // strength for rides, as GetRecommended maps them.
        for (int stat = 1; stat <= 3; stat++)
        {
            if (!onlyUseRide && IsOwned(true))
            {
                DataCharacter character = SelectedCharacter;
                int target = GetRecommended(true, stat);
                if (character != null && GetLevel(true, stat) < target)
                {
                    // The counter is the target minus the starting level, e.g. recommended 7 with
                    // starting level 2 sets counter 5; stats already at or above the target are
                    // left alone.
                    PlayerData.CharacterUnlocks.UnlockStatTo(character.identifier, stat, target - GetStarting(character, stat), SpilWalletUtil.Reason_ItemUpgrade, Location);
                }
            }
            DataRide ride = SelectedRide;
            int rideTarget = GetRecommended(false, stat);
            if (ride != null && IsOwned(false) && GetLevel(false, stat) < rideTarget)
            {
                PlayerData.RideUnlocks.UnlockStatTo(ride.identifier, stat, rideTarget - GetStarting(ride, stat), SpilWalletUtil.Reason_ItemUpgrade, Location);
            }
        }
        // A single wallet event and a single save cover every upgrade of this purchase.
        SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_ItemUpgrade);
        Singleton<GameController>.Instance.SavePlayerData();

        if (onHasBought != null)
        {
            onHasBought();
        }
    }

    public void OnNoThanksButtonClick()
    {
        // The bool is all that separates no-thanks (true) from closing (false).
        if (onNoThanks != null)
        {
            onNoThanks(true);
        }
    }

    public void OnCloseButtonClick()
    {
        if (onNoThanks != null)
        {
            onNoThanks(false);
        }
    }

    private DataCharacter SelectedCharacter
    {
        get { return DataSheet.Characters.GetCharacterById(PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier); }
    }

    private DataRide SelectedRide
    {
        get { return DataSheet.Rides.GetRideById(PlayerData.RideSkinSelections.mainSelectedSkin.identifier); }
    }

    private bool IsOwned(bool isCharacter)
    {
        if (isCharacter)
        {
            DataCharacter character = SelectedCharacter;
            return character != null && PlayerData.CharacterUnlocks.GetCharacterById(character.identifier) != null;
        }
        DataRide ride = SelectedRide;
        return ride != null && PlayerData.RideUnlocks.GetRideById(ride.identifier) != null;
    }

    private int GetLevel(bool isCharacter, int stat)
    {
        if (isCharacter)
        {
            DataCharacter character = SelectedCharacter;
            return character == null ? 0 : PlayerData.CharacterUnlocks.GetCurrentStatLevel(character.identifier, stat);
        }
        DataRide ride = SelectedRide;
        return ride == null ? 0 : PlayerData.RideUnlocks.GetCurrentStatLevel(ride.identifier, stat);
    }

    private int GetRecommended(bool isCharacter, int stat)
    {
        // The recommendations used are those of the level the player has selected.
        int level = PlayerData.selectedLevelIndex;
        switch (stat)
        {
            case 1: return isCharacter ? DataSheet.Levels.GetRecommendedBalanceById(level) : DataSheet.Levels.GetRecommendedAccelerationById(level);
            case 2: return isCharacter ? DataSheet.Levels.GetRecommendedBoostById(level) : DataSheet.Levels.GetRecommendedSpeedById(level);
            case 3: return isCharacter ? DataSheet.Levels.GetRecommendedSpecialById(level) : DataSheet.Levels.GetRecommendedStrengthById(level);
        }
        // Unknown stat numbers recommend 0, which GetCostToReach turns into no cost.
        return 0;
    }

    private static int GetStarting(DataSelectable data, int stat)
    {
        switch (stat)
        {
            case 1: return data.startingStatOne;
            case 2: return data.startingStatTwo;
            case 3: return data.startingStatThree;
        }
        return 0;
    }

    private int GetCostToReach(int from, int to)
    {
        int cost = 0;
        // Adds the prices of levels from+1 to to, e.g. from 4 to 6 with prices 5 and 8 gives 13;
        // when from is at or above to the loop does not run and the cost is 0.
        for (int level = from + 1; level <= to; level++)
        {
            int step = DataSheet.StatUpgrades.GetDiamondCostForUpgrade(level);
            // A step priced int.MaxValue is left out of the sum.
            if (step != int.MaxValue)
            {
                cost += step;
            }
        }
        return cost;
    }

    private int GetTotalDiamondCost()
    {
        int cost = 0;
        for (int stat = 1; stat <= 3; stat++)
        {
            if (!onlyUseRide && IsOwned(true))
            {
                cost += GetCostToReach(GetLevel(true, stat), GetRecommended(true, stat));
            }
            // Unlike the character, the ride does not depend on onlyUseRide.
            if (IsOwned(false))
            {
                cost += GetCostToReach(GetLevel(false, stat), GetRecommended(false, stat));
            }
        }
        return cost;
    }

    private void UpdateValues()
    {
        if (textDiamondCost != null)
        {
            textDiamondCost.text = GetTotalDiamondCost().ToString();
        }
        if (objectCharacterStats != null)
        {
            // When onlyUseRide is set, the character rows are only hidden; their values are still
            // filled in below.
            objectCharacterStats.SetActive(!onlyUseRide);
        }
        // At most three rows are filled, however many are assigned.
        for (int i = 0; i < characterStats.Length && i < 3; i++)
        {
            int current = GetLevel(true, i + 1);
            // Each row shows the current level and the shortfall, clamped at 0, e.g. level 5 with
            // recommended 3 shows (5, 0).
            characterStats[i].SetValues(current, Mathf.Max(0, GetRecommended(true, i + 1) - current));
        }
        for (int i = 0; i < rideStats.Length && i < 3; i++)
        {
            int current = GetLevel(false, i + 1);
            rideStats[i].SetValues(current, Mathf.Max(0, GetRecommended(false, i + 1) - current));
        }
    }
}

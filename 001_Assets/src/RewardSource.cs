/*
 * What a reward was granted for.
 */
public enum RewardSource
{
    /// <summary>
    /// Other is the first member, so it has value 0, the default of any RewardSource field left
    /// unassigned.
    /// </summary>
    Other,
    IAP,
    Purchase,
    Shop,
    Video,
    coinDoubler,
    Chest,
    ChestRewardDoubler,
    FRVChestGold,
    DailyBonus,
    DailyChallenge,
    PrizeWheel,
    SpinAgainPrizeWheel,
    LevelUp,
    Achievement,
    FacebookConnect,
    TeaseRateApp,
    TeaseMyDolphinShowApp
}

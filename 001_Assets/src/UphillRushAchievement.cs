/*
 * The game's achievements. The value is the achievement's id in the data sheet's achievements
 * sheet (DataAchievement.id) and in the player's achievement progress; id 5 (VIP, any purchase)
 * and id 14 (destructibles, also checked by number in LevelManager) are fixed by the code.
 */
public enum UphillRushAchievement
{
    UR_TutorialComplete = 1,
    UR_FirstRide = 2,
    UR_BFF = 3,
    UR_PimpedMyRide = 4,
    UR_VIP = 5,
    UR_BetterThanEver = 6,
    UR_1080 = 7,
    UR_First3StarRace = 8,
    UR_World1Complete = 9,
    UR_World1AllStars = 10,
    UR_Perfectionist = 11,
    UR_100K = 12,
    UR_UGC = 13,
    UR_Destructables = 14,
    UR_DIY = 15
}

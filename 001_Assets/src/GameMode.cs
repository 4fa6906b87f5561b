/*
 * The kind of race being played. Campaign is the older name of Normal (the campaign levels).
 */
public enum GameMode
{
    Normal,
    Multiplayer,
    UserCreated,
    DailyChallenge,
    Bonus,
    Campaign = Normal
}

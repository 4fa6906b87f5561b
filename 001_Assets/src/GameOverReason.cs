/*
 * Why a race ended without reaching the finish.
 */
public enum GameOverReason
{
    TimeUp,
    HitHead,
    BelowLevel,
    OutOfLives
}

/*
 * Daily challenge leagues, lowest first; the value indexes the day's race list.
 */
public enum DailyChallengeLeague
{
    Bronze,
    Silver,
    Gold,
    Diamond
}

/*
 * Progress of the day's daily challenge race.
 */
public enum DailyChallengeState
{
    NotYetStarted,
    LoadingRace,
    CompletedRace
}

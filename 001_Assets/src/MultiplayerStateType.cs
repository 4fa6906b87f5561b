/*
 * Step of the multiplayer match flow.
 */
public enum MultiplayerStateType
{
    None,
    FindingRandom,
    CreatingNewFacebookMatch,
    RecordingExistingMatch,
    PlayingMatch
}

/*
 * Where the main menu goes on its own when it is shown again, saved in player data
 * (navigateToToken, navigateToTokenTwo, userCreatedSource). None means stay on the main menu.
 */
public enum NavigateToType
{
    None,
    Store,
    Worldmap,
    Worldmap_From_Game,
    Select_Character,
    Select_Ride,
    Select_Ride_FromPopup,
    LevelCreator_Create,
    LevelCreator_New,
    LevelCreator_TopRated,
    LevelCreator_Download,
    Multiplayer_Lobby,
    Multiplayer_Select_Character,
    Multiplayer_Select_Ride,
    DailyChallenge
}

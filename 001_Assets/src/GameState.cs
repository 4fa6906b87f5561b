/*
 * State of a race in LevelManager. Game is the older name of Playing.
 */
public enum GameState
{
    Paused,
    Playing,
    Finished,
    Game = Playing
}

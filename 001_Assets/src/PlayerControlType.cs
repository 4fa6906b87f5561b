/*
 * The player's steering setting, saved in player data: on-screen buttons (the default) or tilt.
 */
public enum PlayerControlType
{
    Buttons,
    Tilt
}

/*
 * The input device the game is built for.
 */
public enum ControlType
{
    Touch
}

/*
 * Body build of a character (CharacterScriptable.BodyType); Bunny needs its own ride pose.
 */
public enum CharacterBodyType
{
    Default,
    Bunny
}

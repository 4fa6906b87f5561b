/*
 * Kind of fixture point on a track segment that a level editor piece snaps to. The kinds are set
 * as numbers on the pieces and segments; None (0) means the piece does not snap.
 */
public enum FixtureType
{
    None
}

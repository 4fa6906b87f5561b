/*
 * Where a track file is read from: the game's own tracks (Resources) or the player's folder.
 */
public enum TrackFileLocation
{
    InternalFolder,
    LocalFolder
}

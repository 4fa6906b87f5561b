/*
 * Shape of a track segment's end. A segment set holds one segment per pair of end shapes, four
 * shapes each (index end + start * 4); None closes the track, Open continues it.
 */
public enum KnotType
{
    None,
    Open
}

/*
 * The nine pivot points of a rect (see PivotEnumUtil).
 */
public enum PivotEnum
{
    TopLeft,
    Top,
    TopRight,
    Left,
    Center,
    Right,
    BottomLeft,
    Bottom,
    BottomRight
}

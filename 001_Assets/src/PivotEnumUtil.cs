/*
 * Converts between PivotEnum values and pivots on a -1 to 1 grid, where x = -1 is left and y = -1
 * is top. This grid differs from Unity's 0 to 1 RectTransform pivot. For the nine grid points the
 * two methods are inverses of each other.
 */
using UnityEngine;


public class PivotEnumUtil
{
    /// <summary>
    /// Components are matched with exact float equality, so a value such as 0.5 or -0.999 falls
    /// through every branch and returns Center.
    /// </summary>
    public static PivotEnum PivotToEnum(Vector2 pivot)
    {
        if (pivot.x == -1.0f && pivot.y == -1.0f)
        {
            return PivotEnum.TopLeft;
        }
        else if (pivot.x == 0 && pivot.y == -1.0f)
        {
            return PivotEnum.Top;
        }
        else if (pivot.x == 1.0f && pivot.y == -1.0f)
        {
            return PivotEnum.TopRight;
        }
        else if (pivot.x == -1.0f && pivot.y == 0)
        {
            return PivotEnum.Left;
        }
        else if (pivot.x == 0 && pivot.y == 0)
        {
            return PivotEnum.Center;
        }
        else if (pivot.x == 1.0f && pivot.y == 0)
        {
            return PivotEnum.Right;
        }
        else if (pivot.x == -1.0f && pivot.y == 1.0f)
        {
            return PivotEnum.BottomLeft;
        }
        else if (pivot.x == 0 && pivot.y == 1.0f)
        {
            return PivotEnum.Bottom;
        }
        else if (pivot.x == 1.0f && pivot.y == 1.0f)
        {
            return PivotEnum.BottomRight;
        }

        return PivotEnum.Center;
    }

    public static Vector2 EnumToPivot(PivotEnum enumeration)
    {
        switch (enumeration)
        {
            case PivotEnum.TopLeft:
                return new Vector2(-1.0f, -1.0f);
            case PivotEnum.Top:
                return new Vector2(0.0f, -1.0f);
            case PivotEnum.TopRight:
                return new Vector2(1.0f, -1.0f);
            case PivotEnum.Left:
                return new Vector2(-1.0f, 0.0f);
            case PivotEnum.Center:
                return new Vector2(0.0f, 0.0f);
            case PivotEnum.Right:
                return new Vector2(1.0f, 0.0f);
            case PivotEnum.BottomLeft:
                return new Vector2(-1.0f, 1.0f);
            case PivotEnum.Bottom:
                return new Vector2(0.0f, 1.0f);
            case PivotEnum.BottomRight:
                return new Vector2(1.0f, 1.0f);
        }

        // Reached for any value without a case above. (0,0) is also the Center pivot, so such
        // values map to the centre.
        return Vector2.zero;
    }

}

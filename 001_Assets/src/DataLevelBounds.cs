/*
 * Holds a level's bounding box and piece limit from the raw sheet and turns the box into a Rect.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataLevelBounds
{
    public ObscuredInt minX;
    public ObscuredInt minY;

    public ObscuredInt maxX;
    public ObscuredInt maxY;
    public ObscuredInt maxPieces;

    public DataLevelBounds(RawDataSheet.RawDataLevelBounds data)
    {
        minX = data.minX;
        minY = data.minY;

        maxX = data.maxX;
        maxY = data.maxY;
        maxPieces = data.maxPieces;
    }

    /// <summary>
    /// Builds the Rect from its corners. Example: min (0, -5) and max (100, 20) give x 0, y -5,
    /// width 100 and height 25.
    /// </summary>
    public Rect GetRect()
    {
        return Rect.MinMaxRect((int)minX, (int)minY, (int)maxX, (int)maxY);
    }
}

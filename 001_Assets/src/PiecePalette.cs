/*
 * Builds the editor's piece palette. On Awake it loads every Piece asset under the Track
 * Data/Pieces resources folder and keeps those marked available in the editor. On Start it creates
 * one labelled button per kept piece under this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PiecePalette : MonoBehaviour
{
    public PiecePaletteButton ButtonPrefab;

    List<Piece> Palette;

    void Awake()
    {
        Palette = new List<Piece>();

        var pieces = Resources.LoadAll<Piece>("Track Data/Pieces");
        for (var i = 0; i < pieces.Length; ++i)
        {
            if (pieces[i].AvailableInEditor)
            {
                Palette.Add(pieces[i]);
            }
        }
    }

    void Start()
    {
        for (int i = 0; i < Palette.Count; ++i)
        {
            PiecePaletteButton button = Instantiate<PiecePaletteButton>(ButtonPrefab);
            // Passing false keeps the prefab's local layout values instead of its world placement;
            // scale is then forced to one.
            button.transform.SetParent(transform, false);
            button.transform.localScale = Vector3.one;
            button.SetText(Palette[i].name);
            button.Source = Palette[i];
            button.name = "Palette Button";
        }
    }
}

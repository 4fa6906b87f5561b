/*
 * Reads a store product's image path as an integer and maps it to an icon sprite by array index.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Uphill Rush/StoreIcons", fileName = "StoreIcons")]
public class StoreIcons : ScriptableObject
{
    public Sprite[] Sprites;
    public Sprite VideoSprite;
    public Sprite NoadsSprite;

    public Sprite GetIconSpriteByImagePath(string productImagePath)
    {
        string spriteId = productImagePath;
        int number = 0;
        bool didParse = int.TryParse(spriteId, out number);
        // Non-numeric paths and numbers past the last index give null; for example, 2 returns
        // Sprites[2].
        if (!didParse)
        {
            return null;
        }
        else
        {
            if (number > Sprites.Length - 1)
            {
                return null;
            }
            else
            {
                return Sprites[number];
            }
        }
    }
}

using UnityEngine;

/// <summary>
/// The pack artwork, indexed by pack id: a small thumbnail for table cells and a wide banner for
/// the pack view. An id without a sprite answers null, and the callers keep their own fallback.
/// </summary>
[CreateAssetMenu(fileName = "PackIcons")]
public class PackIcons : ScriptableObject
{
    public Sprite[] ThumbSprites = new Sprite[0];
    public Sprite[] BannerSprites = new Sprite[0];

    public Sprite GetSpriteThumbByPackId(int packId)
    {
        return GetSprite(ThumbSprites, packId);
    }

    public Sprite GetSpriteBannerByPackId(int packId)
    {
        return GetSprite(BannerSprites, packId);
    }

    private static Sprite GetSprite(Sprite[] sprites, int packId)
    {
        if (sprites == null || packId < 0 || packId > sprites.Length - 1)
        {
            return null;
        }
        return sprites[packId];
    }
}

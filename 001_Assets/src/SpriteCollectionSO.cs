/*
 * Looks up sprites by string identifier in a serialized list of groups, each holding small, medium
 * and large variants.
 */
using System;
using UnityEngine;

public class SpriteCollectionSO : ScriptableObject
{
    [SerializeField] SpriteGroup[] SpriteCollection;

    /// <summary>
    /// A linear scan returns the first group whose identifier matches exactly, or null when none
    /// does. The medium and large lookups below work the same way on their own field.
    /// </summary>
    public Sprite GetSpriteSmallByIdentifer(string identifier)
    {
        for (int i = 0; i < SpriteCollection.Length; i++)
        {
            if (SpriteCollection[i].identifier == identifier)
            {
                return SpriteCollection[i].small;
            }
        }
        return null;
    }


    public Sprite GetSpriteMediumByIdentifier(string identifier)
    {
        for (int i = 0; i < SpriteCollection.Length; i++)
        {
            if (SpriteCollection[i].identifier == identifier)
            {
                return SpriteCollection[i].medium;
            }
        }
        return null;
    }

    public Sprite GetSpriteLargeByIdentifier(string identifier)
    {
        for (int i = 0; i < SpriteCollection.Length; i++)
        {
            if (SpriteCollection[i].identifier == identifier)
            {
                return SpriteCollection[i].large;
            }
        }
        return null;
    }

    [Serializable]
    public class SpriteGroup
    {
        /// <summary>
        /// With duplicate identifiers, only the first group is ever returned.
        /// </summary>
        public string identifier;
        public Sprite small;
        public Sprite medium;
        public Sprite large;
    }
}

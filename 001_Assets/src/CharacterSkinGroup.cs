/*
 * Skin groups are plain numbers from the data sheet (DataCharacter.group, PlayerSkinSelection.group);
 * None is the group of a selection that has not been made yet.
 */
public static class CharacterSkinGroup
{
    public const int None = -1;
}

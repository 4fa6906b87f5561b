/*
 * Kinds of chest. Saved as numbers in player data, and race chests are ranked by value, so
 * Unknown < Bronze < Silver < Gold. The lower-case names key the data sheet settings
 * (chest_..._<type>).
 */
public enum ChestType
{
    Unknown,
    Bronze,
    Silver,
    Gold,
    Time,
    Race
}

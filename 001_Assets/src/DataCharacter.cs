/*
 * Turns a raw sheet row into a selectable character with its sex, starting stats, costs,
 * availability flags, IAP id and pack index, and builds its translation key and image paths from
 * its id and identifier. The second constructor makes a bare pack entry that holds only an
 * identifier and a pack index.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[Serializable]
public sealed class DataCharacter : DataSelectable
{
    public enum Sex { Female, Male }

    public Sex sex;

    public DataCharacter(RawDataSheet.RawDataCharacter data)
    {
        id = data.id;
        identifier = data.identifier;
        group = data.group;

        name = data.characterName;
        // Parsing ignores case, so male and MALE both work; any other text throws.
        sex = (Sex)Enum.Parse(typeof(Sex), data.sex, true);

        startingStatOne = data.startingBalance;
        startingStatTwo = data.startingBoost;
        startingStatThree = data.startingSpecial;

        diamondCost = data.diamondCost;
        goldCost = data.goldCost;
        goldUnlockLevel = data.goldUnlockLevel;

        available = data.available;
        playableInWeb = data.playableInWeb;
        isOnSale = data.isOnSale;
        unlockableByVideo = data.unlockableByVideo;
        iap = (ObscuredString)data.iap;

        // packId 0 is stored as -1, which marks a character outside any pack.
        if (data.packId == 0)
        {
            this.cellPackIndex = -1;
        }
        else
        {
            this.cellPackIndex = data.packId;
        }
    }

    public DataCharacter(int cellPackIndex)
    {
        // Example: index 3 gives the identifier pack3.
        identifier = "pack" + cellPackIndex;
        this.cellPackIndex = cellPackIndex;
    }

    public override string GetTranslationKey()
    {
        // Example: id 7 gives menu_charselect_item_7_txt.
        return string.Format("menu_charselect_item_{0}_txt", id);
    }

    public override string GetLargeImagePath()
    {
        var path = "GUI/Characters/Large/" + (string)identifier;
        return path;
    }

    public override string GetSmallImagePath()
    {
        var path = "GUI/Characters/Small/" + (string)identifier;
        return path;
    }
}

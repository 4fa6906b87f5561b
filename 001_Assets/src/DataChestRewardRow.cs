/*
 * Holds one chest reward entry, made of a type and an amount with a weight for each chest type,
 * and reports the weight for a given chest.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using StringExt;
using UnityEngine;

[Serializable]
public class DataChestRewardRow
{
    public ObscuredString type;
    public ObscuredInt amount;
    public ObscuredInt chanceTime;
    public ObscuredInt chanceRace;
    public ObscuredInt chanceBronze;
    public ObscuredInt chanceSilver;
    public ObscuredInt chanceGold;

    public DataChestRewardRow(RawDataSheet.RawDataChestRewardRow data)
    {
        type = data.type;
        amount = data.amount;

        chanceTime = data.time;
        chanceRace = data.race;
        chanceBronze = data.bronze;
        chanceSilver = data.silver;
        chanceGold = data.gold;
    }

    /// <summary>
    /// Sets only the type and the amount; no chance field is assigned.
    /// </summary>
    public DataChestRewardRow(string type, int amount)
    {
        this.type = type;
        this.amount = amount;
    }

    /// <summary>
    /// Types starting with CH_ or RI_ are character or ride identifiers, and when the player
    /// already has that unlock the weight is 0, so it cannot be drawn again. Otherwise the weight
    /// for the chest type is returned; Unknown or any unlisted type gives 0.
    /// </summary>
    public int GetChanceForType(ChestType chestType)
    {
        //SUPER IMPORTANT!
        //If we have alreay unlocked a ride or a character then ignore giving a reward with that identifier!
        if (ObscuredStringUtil.StartsWithFast(type, "CH_"))
        {
            if (GameController.PlayerData.CharacterUnlocks.GetCharacterById(type) != null)
                return 0;
        }
        else if (ObscuredStringUtil.StartsWithFast(type, "RI_"))
        {
            if (GameController.PlayerData.RideUnlocks.GetRideById(type) != null)
                return 0;
        }
        switch (chestType)
        {
            case ChestType.Unknown:
                break;
            case ChestType.Time:
                return (int)chanceTime;
            case ChestType.Race:
                return (int)chanceRace;
            case ChestType.Bronze:
                return (int)chanceBronze;
            case ChestType.Silver:
                return (int)chanceSilver;
            case ChestType.Gold:
                return (int)chanceGold;
        }
        return 0;
    }
}

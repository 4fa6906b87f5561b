/*
 * Serializable stock of one powerup type, with a consumable flag, a latest update time and a
 * change-since-update counter.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerPowerupData
{
    public ObscuredString powerupType;
    public ObscuredInt powerupAmount;
    public ObscuredBool isConsumable;
	public ObscuredLong latestUpdateTimeUTC;
	public ObscuredInt diffpowerupSinceUpdate;
    
    public PlayerPowerupData() { }

    public PlayerPowerupData(ObscuredString powerupType, int powerupAmount, bool isConsumable)
    {
        this.powerupType = powerupType;
        this.powerupAmount = (ObscuredInt)powerupAmount;
        this.isConsumable = (ObscuredBool)isConsumable;
    }

    /// <summary>
    /// True when the stock covers the cost, e.g. an amount of 3 covers a cost of 3 but not 4.
    /// </summary>
    public bool HasEnoughPowerupForValue(int cost)
    {
        return (int) powerupAmount - cost >= 0;
    }
}

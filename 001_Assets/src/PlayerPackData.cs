/*
 * Serializable record of an integer pack id and a long timestamp, held in obscured types.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerPackData
{
	public ObscuredInt identifier;
	public ObscuredLong timestamp;

	public PlayerPackData() { }

    public PlayerPackData(int identifier, long timestamp) 
    {
        this.identifier = (ObscuredInt)identifier;
        this.timestamp = (ObscuredLong)timestamp;
    }
}

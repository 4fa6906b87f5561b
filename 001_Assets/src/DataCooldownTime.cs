/*
 * Maps a cooldown identifier from the raw sheet to its length in seconds.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataCooldownTime
{
    public string identifier;

    public ObscuredInt timeInSeconds;

    public DataCooldownTime(RawDataSheet.RawDataCooldownTime data)
    {
        identifier = data.identifier;
        timeInSeconds = data.timeInSeconds;
    }
}

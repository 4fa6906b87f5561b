/*
 * Holds one key/value pair from the settings sheet, such as the chest duplicate compensation
 * string that DataReward parses.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataSetting
{
    public ObscuredString key;
    public ObscuredString value;

    public DataSetting(RawDataSheet.RawDataSetting data)
    {
        key = data.key;
        value = data.value;
    }

}

/*
 * Holds one creator part read from the raw sheet: its id, the level name it refers to and its
 * unlock level.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataCreatorPart
{
    public ObscuredInt id;
    public ObscuredString levelName;
    public ObscuredInt unlockLevel;

    public DataCreatorPart(RawDataSheet.RawDataCreatorPart data)
    {
        id = data.id;
        levelName = data.levelName;
        unlockLevel = data.unlockLevel;
    }
}

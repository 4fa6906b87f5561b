/*
 * Serializable record holding a single string identifier in an obscured type.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerTryOutData
{
    public ObscuredString identifier;

    public PlayerTryOutData() { }

    public PlayerTryOutData(string identifier)
    {
        this.identifier = identifier;
    }
}

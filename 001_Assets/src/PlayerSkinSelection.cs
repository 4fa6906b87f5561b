/*
 * Serializable record of a group number and a string identifier, both stored in obscured types.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerSkinSelection
{
	public ObscuredInt group;
	public ObscuredString identifier;

    public PlayerSkinSelection() { }

    public PlayerSkinSelection(int group, string identifier)
    {
        this.group = (ObscuredInt)group;
        this.identifier = (ObscuredString)identifier;
    }
}

/*
 * Copies a raw world row (id, name and availability flag) into obscured fields.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataWorld
{
    public ObscuredInt id;
    public ObscuredString worldName;
    public ObscuredBool isAvailable;

    public DataWorld(RawDataSheet.RawDataWorld data)
    {
		this.id = data.id;
		this.worldName = data.worldName;
		this.isAvailable = data.isAvailable;
    }
}

/*
 * Serializable container for a list of DataWorld entries; the second constructor keeps the passed
 * list itself.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataWorldModel
{
    public List<DataWorld> worlds = new List<DataWorld>();

	#region ------ CONSTRUCTORS

    public DataWorldModel() { }

    public DataWorldModel( List<DataWorld> data )
    {
        this.worlds = data;
    }

	#endregion
}

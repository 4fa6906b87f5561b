/*
 * Holds the serializable list of creator part rows, empty by default or the list given to the
 * constructor, and defines no lookups.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Opencoding.Console;

[Serializable]
public class DataCreatorPartModel
{
    public List<DataCreatorPart> data = new List<DataCreatorPart>();

	#region ------ CONSTRUCTORS

    public DataCreatorPartModel() { }

    public DataCreatorPartModel( List<DataCreatorPart> data )
        : base()
    {
        this.data = data;
    }

	#endregion

}

/*
 * Holds the prize wheel rows from the sheet and finds one by its spin identifier.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataPrizeWheelModel
{
    public List<DataPrizeWheel> data = new List<DataPrizeWheel>();

	#region ------ CONSTRUCTORS

    public DataPrizeWheelModel() { }

    public DataPrizeWheelModel( List<DataPrizeWheel> data )
    {
        this.data = data;
    }

	#endregion

    /// <summary>
    /// Linear scan that compares the identifier as a string; the first matching row wins, and null
    /// means none matched.
    /// </summary>
    public DataPrizeWheel GetById( string spinIdentifier )
    {
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( ( string ) this.data[i].spinIdentifier == spinIdentifier )
            {
                return this.data[i];
            }
        }
        return null;
    }
}

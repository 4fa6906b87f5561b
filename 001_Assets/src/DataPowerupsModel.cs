/*
 * Holds the sheet's power-up rows and draws random sets from them in which each power-up type
 * appears at most once.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataPowerupsModel
{
    public List<DataPowerup> data = new List<DataPowerup>();

	#region ------ CONSTRUCTORS

    public DataPowerupsModel() { }

    public DataPowerupsModel( List<DataPowerup> data )
    {
        this.data = data;
    }

	#endregion

    /// <summary>
    /// Up to count power-ups drawn at random, no two of the same type.
    /// </summary>
    public List<DataPowerup> GetUniqueRandomPowerups( int count )
    {
        // Works on a copy so data keeps its rows; each pick is removed from the pool, so no row is
        // drawn twice.
        List<DataPowerup> pool = new List<DataPowerup>( this.data );
        List<DataPowerup> result = new List<DataPowerup>();

        // Stops at count or when the pool runs dry, so fewer than count come back when the sheet
        // has fewer distinct types. A count of zero or less gives an empty list.
        while ( result.Count < count && pool.Count > 0 )
        {
            int index = UnityEngine.Random.Range( 0, pool.Count );
            DataPowerup picked = pool[index];
            pool.RemoveAt( index );

            bool typeTaken = false;
            for ( int i = 0 ; i < result.Count ; i++ )
            {
                if ( result[i].type == picked.type )
                {
                    typeTaken = true;
                    break;
                }
            }

            if ( !typeTaken )
            {
                result.Add( picked );
            }
        }
        return result;
    }
}

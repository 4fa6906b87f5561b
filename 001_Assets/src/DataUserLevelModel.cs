/*
 * Maps experience points to player levels using rows sorted by level number, and measures progress
 * toward the next level. Both lookups pick the last row whose required XP the amount reaches, with
 * the first row as the floor.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataUserLevelModel
{
    public List<DataUserLevel> data = new List<DataUserLevel>();

	#region ------ CONSTRUCTORS

    public DataUserLevelModel() { }

    public DataUserLevelModel( List<DataUserLevel> data )
    {
        this.data = data;
        // Only this constructor sorts. Rows set through the parameterless one keep their given
        // order, and the maximum properties read the last row as it stands.
        this.data.Sort( ( DataUserLevel a, DataUserLevel b ) => { return ( ( int ) a.level ).CompareTo( ( int ) b.level ); } );
    }

	#endregion

	#region ------ PROPERTIES

    public int MaximumLevel
    {
        get { return this.data.Count == 0 ? 0 : ( int ) this.data[this.data.Count - 1].level; }
    }

    public int MaximumLevelXP
    {
        get { return this.data.Count == 0 ? 0 : ( int ) this.data[this.data.Count - 1].requiredXp; }
    }

	#endregion

    /// <summary>
    /// The highest level whose required XP the amount reaches; the first level below that.
    /// </summary>
    public DataUserLevel GetUserLevelByXP( int xp )
    {
        if ( this.data.Count == 0 )
        {
            return new DataUserLevel();
        }

        // Example with required XP 0, 100, 250: 180 XP matches the second row, and any amount
        // below 100 keeps the first.
        DataUserLevel result = this.data[0];
        for ( int i = 1 ; i < this.data.Count ; i++ )
        {
            if ( xp >= this.data[i].requiredXp )
            {
                result = this.data[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Progress from the current level to the next, 0 to 1; 1 at the maximum level.
    /// </summary>
    public float GetNextLevelProgressByXP( int xp )
    {
        int index = -1;
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( i == 0 || xp >= this.data[i].requiredXp )
            {
                index = i;
            }
        }

        // With no rows, or at the last row, progress is full.
        if ( index < 0 || index >= this.data.Count - 1 )
        {
            return 1f;
        }

        int from = this.data[index].requiredXp;
        int to = this.data[index + 1].requiredXp;
        if ( to <= from )
        {
            return 1f;
        }

        // With the rows above and 180 XP: (180 - 100) / (250 - 100) = 0.53. The result is clamped
        // to 0..1.
        float progress = ( float ) ( xp - from ) / ( to - from );
        return progress < 0f ? 0f : ( progress > 1f ? 1f : progress );
    }
}

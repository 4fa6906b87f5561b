/*
 * Looks up track piece rows by identifier and answers whether a piece can be unlocked or is open
 * from the start.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataTrackPieceModel
{
    public List<DataTrackPiece> data = new List<DataTrackPiece>();

	#region ------ CONSTRUCTORS

    public DataTrackPieceModel() { }

    public DataTrackPieceModel( List<DataTrackPiece> data )
    {
        this.data = data;
    }

	#endregion

    /// <summary>
    /// Linear scan; the first row whose identifier matches as a string wins, and null means none
    /// matched.
    /// </summary>
    public DataTrackPiece GetById( string identifier )
    {
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( ( string ) this.data[i].identifier == identifier )
            {
                return this.data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A piece the sheet does not list is not unlockable.
    /// </summary>
    public bool IsUnlockable( string identifier )
    {
        DataTrackPiece piece = this.GetById( identifier );
        return piece != null && ( bool ) piece.unlockable;
    }

    /// <summary>
    /// An unknown piece counts as not unlocked at start, just as IsUnlockable returns false for it.
    /// </summary>
    public bool IsUnlockedAtStart( string identifier )
    {
        DataTrackPiece piece = this.GetById( identifier );
        return piece != null && ( bool ) piece.unlockedAtStart;
    }
}

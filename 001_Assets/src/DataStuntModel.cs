using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataStuntModel
{
    public List<DataStunt> stunts = new List<DataStunt>();

	#region ------ CONSTRUCTORS

    public DataStuntModel() { }

    public DataStuntModel( List<DataStunt> data )
    {
        this.stunts = data;
    }

	#endregion

    public ObscuredInt GetScoreById( string identifier )
    {
        for ( int i = 0 ; i < this.stunts.Count ; i++ )
        {
            if ( this.stunts[i].identifier == identifier )
            {
                return this.stunts[i].score;
            }
        }
        return 0;
    }

    /// <summary>
    /// The stunt's text is its identifier, used as a translation key by the HUD.
    /// </summary>
    public string GetStuntTextById( string identifier )
    {
        return identifier;
    }
}

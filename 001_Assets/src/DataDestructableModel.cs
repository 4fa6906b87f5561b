/*
 * Looks up score and break strength for destructable rows by identifier, and fetches destroy text
 * from the localization singleton.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataDestructableModel
{
    public List<DataDestructable> destructables = new List<DataDestructable>();

	#region ------ CONSTRUCTORS

    public DataDestructableModel() { }

    public DataDestructableModel( List<DataDestructable> data ) : base( )
    {
        this.destructables = data;
    }

	#endregion

    /// <summary>
    /// A missing identifier gives 0 for both score and strength, with no error logged.
    /// </summary>
    public ObscuredInt GetScoreById( string identifier )
    {
        for ( int i = 0 ; i < this.destructables.Count ; i++ )
        {
            if ( this.destructables[i].identifier == identifier )
            {
                return this.destructables[i].score;
            }
        }
        return 0;
    }

    public string GetDestroyTextById( string identifier )
    {
        // The identifier itself is used as the translation key; destructables is not consulted.
        return Singleton<TSLocalization>.Instance.GetTranslation(identifier, false );
    }

    public ObscuredInt GetStrengthById( string identifier )
    {
        for ( int i = 0 ; i < this.destructables.Count ; i++ )
        {
            if ( this.destructables[i].identifier == identifier )
            {
                return this.destructables[i].strengthToBreak;
            }
        }
        return 0;
    }
}

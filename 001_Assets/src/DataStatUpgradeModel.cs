using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataStatUpgradeModel
{
    public List<DataStatUpgrade> data = new List<DataStatUpgrade>();

	#region ------ CONSTRUCTORS

    public DataStatUpgradeModel() { }

    public DataStatUpgradeModel( List<DataStatUpgrade> data )
    {
        this.data = data;
    }

	#endregion

    /// <summary>
    /// The row of the upgrade step equal to the stat level, or null.
    /// </summary>
    public DataStatUpgrade GetStatUpgradeForLevel( int level )
    {
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( this.data[i].upgradeStep == level )
            {
                return this.data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Gold to reach the stat level; int.MaxValue when the sheet has no such step.
    /// </summary>
    public int GetGoldCostForUpgrade( int level )
    {
        DataStatUpgrade upgrade = this.GetStatUpgradeForLevel( level );
        return upgrade == null ? int.MaxValue : ( int ) upgrade.goldCost;
    }

    /// <summary>
    /// Diamonds to reach the stat level; int.MaxValue when the sheet has no such step.
    /// </summary>
    public int GetDiamondCostForUpgrade( int level )
    {
        DataStatUpgrade upgrade = this.GetStatUpgradeForLevel( level );
        return upgrade == null ? int.MaxValue : ( int ) upgrade.diamondCost;
    }
}

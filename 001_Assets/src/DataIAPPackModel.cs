using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataIAPPackModel
{
    /// <summary>
    /// What a pack holds, named by its sheet category (compared without case).
    /// </summary>
    public enum PackType
    {
        Character,
        Ride,
        CharacterRide
    }

    public List<DataIAPPack> data = new List<DataIAPPack>();

	#region ------ CONSTRUCTORS

    public DataIAPPackModel() { }

    public DataIAPPackModel( List<DataIAPPack> data )
    {
        this.data = data;
    }

	#endregion

	#region ------ PROPERTIES

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

	#endregion

    /// <summary>
    /// The reward string that grants the pack (PACK_[id]).
    /// </summary>
    public static string GetPackRewardString( int packId )
    {
        return Constants.C_REWARD_PACK_PREFIX + packId;
    }

    public DataIAPPack GetById( int identifier )
    {
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( this.data[i].id == identifier )
            {
                return this.data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The id of the pack carrying the limited offer key, or -1.
    /// </summary>
    public int GetPackIdByLimitedOfferKey( string limitedOfferKey )
    {
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( ( string ) this.data[i].limitedOfferKey == limitedOfferKey )
            {
                return this.data[i].id;
            }
        }
        return -1;
    }

    /// <summary>
    /// True while the pack's limited offer runs (its cooldown is on).
    /// </summary>
    public bool PackIsOnCooldown( DataIAPPack pack )
    {
        if ( pack == null || string.IsNullOrEmpty( pack.limitedOfferKey ) || string.IsNullOrEmpty( pack.limitedOfferIap ) )
        {
            return false;
        }
        return this.PlayerData != null && this.PlayerData.CooldownTimes.IsOnCooldown( pack.limitedOfferKey );
    }

    /// <summary>
    /// A pack is shown when the sheet displays it, unless it is disabled once its limited offer is over.
    /// </summary>
    private bool IsActive( DataIAPPack pack )
    {
        if ( !( bool ) pack.display )
        {
            return false;
        }

        if ( pack.disableIfTimeIsOver && !string.IsNullOrEmpty( pack.limitedOfferKey ) && !this.PackIsOnCooldown( pack ) )
        {
            return false;
        }
        return true;
    }

    public List<int> GetAllActivePacksIds()
    {
        List<int> ids = new List<int>();
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( this.IsActive( this.data[i] ) )
            {
                ids.Add( this.data[i].id );
            }
        }
        return ids;
    }

    public List<int> GetActivePacksIdsForTypes( List<PackType> types )
    {
        List<int> ids = new List<int>();
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            DataIAPPack pack = this.data[i];
            PackType packType;
            if ( string.IsNullOrEmpty( pack.category ) || !Enum.TryParse( pack.category, true, out packType ) )
            {
                continue;
            }

            if ( types.Contains( packType ) && this.IsActive( pack ) )
            {
                ids.Add( pack.id );
            }
        }
        return ids;
    }

    /// <summary>
    /// True when the pack's rewards (the general reward row named by its packRewardKey) hold the item.
    /// </summary>
    public bool ExistsInPack( int packId, string itemIdentifier )
    {
        DataIAPPack pack = this.GetById( packId );
        if ( pack == null )
        {
            return false;
        }

        DataGeneral reward = this.DataSheet.General.GetById( pack.packRewardKey );
        if ( reward == null || reward.rewardData == null )
        {
            return false;
        }
        return reward.rewardData.HasOtherPrize( itemIdentifier );
    }
}

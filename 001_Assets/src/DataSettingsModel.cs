using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataSettingsModel
{
    public const string C_ENDLESS_STAR_REQUIREMENTS = "endless_star_requirements";
    public const string C_UCL_STAR_REQUIREMENTS = "ucl_star_requirements";
    public const string C_PROMO_ORDER = "promo_order";
    public const string C_PROMO_PREVIEW_PACKS = "promo_preview_pack_ids";
    public const string C_TIMED_PACK_POPUP_LEVELS = "timed_pack_popup_levels";
    public const string C_CHEST_REWARD_COUNT_FORMAT = "chest_{0}_reward_count";

    public List<DataSetting> data = new List<DataSetting>();

	#region ------ CONSTRUCTORS

    public DataSettingsModel() { }

    public DataSettingsModel( List<DataSetting> data )
    {
        this.data = data;
    }

	#endregion

    /// <summary>
    /// The value of a setting, or null when the sheet has no such key.
    /// </summary>
    public string Get( string key )
    {
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( ( string ) this.data[i].key == key )
            {
                return this.data[i].value;
            }
        }
        return null;
    }

    /// <summary>
    /// The setting as a number; int.MinValue when the key is missing or not a number.
    /// </summary>
    public int GetInt( string key )
    {
        int value;
        if ( int.TryParse( this.Get( key ), out value ) )
        {
            return value;
        }
        return int.MinValue;
    }

    /// <summary>
    /// True for "true", "yes" or a non-zero number; false otherwise or when the key is missing.
    /// </summary>
    public bool GetBool( string key )
    {
        string value = this.Get( key );
        if ( string.IsNullOrEmpty( value ) )
        {
            return false;
        }

        value = value.Trim().ToLowerInvariant();
        if ( value == "true" || value == "yes" )
        {
            return true;
        }

        int number;
        return int.TryParse( value, out number ) && number != 0;
    }

    /// <summary>
    /// How many rewards a chest of the type holds: setting chest_[type]_reward_count, at least 1.
    /// </summary>
    public int GetChestRewardCount( ChestType chestType )
    {
        int count = this.GetInt( string.Format( C_CHEST_REWARD_COUNT_FORMAT, chestType.ToString().ToLowerInvariant() ) );
        return count > 0 ? count : 1;
    }

    /// <summary>
    /// Scores for one, two and three stars in an endless race (more is better).
    /// </summary>
    public long[] GetEndlessStarRequirements()
    {
        return this.GetLongList( C_ENDLESS_STAR_REQUIREMENTS );
    }

    /// <summary>
    /// Retries allowed for one, two and three stars on a user created level (fewer is better).
    /// </summary>
    public long[] GetUCLStarRequirements()
    {
        return this.GetLongList( C_UCL_STAR_REQUIREMENTS );
    }

    /// <summary>
    /// The promo popup at the index in the comma list promo_order; Unkown past its end.
    /// </summary>
    public PromoType GetPromotypeForIndex( int index )
    {
        List<string> order = this.GetList( C_PROMO_ORDER );
        if ( index < 0 || index >= order.Count )
        {
            return PromoType.Unkown;
        }

        PromoType promoType;
        if ( Enum.TryParse( order[index], true, out promoType ) )
        {
            return promoType;
        }
        return PromoType.Unkown;
    }

    /// <summary>
    /// The pack id at the index in the comma list promo_preview_pack_ids; -1 past its end.
    /// </summary>
    public int GetPreviewPackIdentifierForIndex( int index )
    {
        long[] ids = this.GetLongList( C_PROMO_PREVIEW_PACKS );
        if ( index < 0 || index >= ids.Length )
        {
            return -1;
        }
        return ( int ) ids[index];
    }

    /// <summary>
    /// True when the level is in the comma list timed_pack_popup_levels.
    /// </summary>
    public bool ShouldShowTimedPackPopupForLevelIndex( int levelIndex )
    {
        long[] levels = this.GetLongList( C_TIMED_PACK_POPUP_LEVELS );
        for ( int i = 0 ; i < levels.Length ; i++ )
        {
            if ( levels[i] == levelIndex )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A random character from the comma list ghost_override_characters, or null.
    /// </summary>
    public string GetRandomOverrideGhostCharacter()
    {
        return this.GetRandomFromList( Constants.C_GHOST_OVERRIDE_CHARACTERS );
    }

    /// <summary>
    /// A random ride from the comma list ghost_override_rides, or null.
    /// </summary>
    public string GetRandomOverrideGhostRide()
    {
        return this.GetRandomFromList( Constants.C_GHOST_OVERRIDE_RIDES );
    }

    private string GetRandomFromList( string key )
    {
        List<string> list = this.GetList( key );
        if ( list.Count == 0 )
        {
            return null;
        }
        return list[UnityEngine.Random.Range( 0, list.Count )];
    }

    private List<string> GetList( string key )
    {
        List<string> list = new List<string>();
        string value = this.Get( key );
        if ( string.IsNullOrEmpty( value ) )
        {
            return list;
        }

        string[] parts = value.Split( ',' );
        for ( int i = 0 ; i < parts.Length ; i++ )
        {
            string part = parts[i].Trim();
            if ( part.Length > 0 )
            {
                list.Add( part );
            }
        }
        return list;
    }

    private long[] GetLongList( string key )
    {
        List<string> list = this.GetList( key );
        List<long> values = new List<long>();
        for ( int i = 0 ; i < list.Count ; i++ )
        {
            long value;
            if ( long.TryParse( list[i], out value ) )
            {
                values.Add( value );
            }
        }
        return values.ToArray();
    }
}

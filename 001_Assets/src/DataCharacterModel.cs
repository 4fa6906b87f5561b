/*
 * Wraps the list of character rows from the data sheet and answers lookups against a filtered view
 * of them. AvailableCharacters is built from characters on first read, and most other members read
 * through it, so editor runs see every row while builds see only rows flagged available. The stat
 * check combines base stats from GameController's data sheet with the player's upgrade counters
 * and compares them to the level's recommended values. The next-locked search also consults the
 * player's unlock records.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataCharacterModel
{
    public List<DataCharacter> characters = new List<DataCharacter>();

    /// <summary>
    /// Cache of the filtered rows; null until AvailableCharacters is first read, after which the
    /// same list is returned on every call.
    /// </summary>
    private List<DataCharacter> availableCharacters;

	#region ------ CONSTRUCTORS

    public DataCharacterModel() { }

    /// <summary>
    /// Keeps the passed list itself; it needs to be in place before AvailableCharacters is first
    /// read, because the filtered cache is built only once.
    /// </summary>
    public DataCharacterModel( List<DataCharacter> data )
    {
        this.characters = data;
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

    /// <summary>
    /// NOTE: use this property instead of characters if you don't want editor only characters to show
    /// </summary>
    public List<DataCharacter> AvailableCharacters
    {
        get
        {
            // Builds the cache once, in list order: rows flagged available are kept, and inside
            // the Unity editor every row is kept regardless of the flag.
            if ( this.availableCharacters == null )
            {
                this.availableCharacters = new List<DataCharacter>();
                for ( int i = 0 ; i < this.characters.Count ; i++ )
                {
                    if ( this.characters[i].available || UnityEngine.Application.isEditor )
                    {
                        this.availableCharacters.Add( this.characters[i] );
                    }
                }
            }
            return this.availableCharacters;
        }
    }

    public DataCharacter First
    {
        get
        {
            // Gives null instead of throwing when no row is available.
            if ( this.AvailableCharacters == null || this.AvailableCharacters.Count == 0 )
            {
                return null;
            }

            return this.AvailableCharacters[0];
        }
    }

	#endregion

    /// <summary>
    /// Collects each distinct group once, in the order first seen; groups 2, 1, 2, 3 give [2, 1,
    /// 3].
    /// </summary>
    public List<int> GetGroups()
    {
        List<int> groups = new List<int>();
        for ( int i = 0 ; i < this.AvailableCharacters.Count ; i++ )
        {
            if ( !groups.Contains( ( int ) this.AvailableCharacters[i].group ) )
            {
                groups.Add( ( int ) this.AvailableCharacters[i].group );
            }
        }
        return groups;
    }

    /// <summary>
    /// Linear search with an exact string match that returns the first available row or null.
    /// </summary>
    public DataCharacter GetCharacterById( string identifier )
    {
        for ( int i = 0 ; i < this.AvailableCharacters.Count ; i++ )
        {
            if ( this.AvailableCharacters[i].identifier == identifier )
            {
                return this.AvailableCharacters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-match search keyed on iap; a null argument matches rows whose iap is also null.
    /// </summary>
    public DataCharacter GetCharacterByIAP( string iap )
    {
        for ( int i = 0 ; i < this.AvailableCharacters.Count ; i++ )
        {
            if ( this.AvailableCharacters[i].iap == iap )
            {
                return this.AvailableCharacters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a list of characters that can be purchased by gold without a level requirement.
    /// </summary>
    public List<DataCharacter> GetUnlockedByDefault()
    {
        // Keeps rows whose goldUnlockLevel is 0, in available order, in a new list on each call.
        List<DataCharacter> characters = new List<DataCharacter>();
        for ( int i = 0 ; i < this.AvailableCharacters.Count ; i++ )
        {
            if ( this.AvailableCharacters[i].goldUnlockLevel == 0 )
            {
                characters.Add( this.AvailableCharacters[i] );
            }
        }
        return characters;
    }

    /// <summary>
    /// Checks stats agains recommended stats on level
    /// </summary>
    public bool CheckRecommendedStats( string identifier, int levelIndex, bool allEnough = false )
    {
        // Both records come from GameController rather than this instance's rows, and a missing
        // record on either side gives false.
        DataCharacter dataCharacter = this.DataSheet.Characters.GetCharacterById( identifier );
        PlayerCharacterUnlock playerCharacter = this.PlayerData.CharacterUnlocks.GetCharacterById( identifier );

        if ( dataCharacter == null || playerCharacter == null )
        {
            return false;
        }
        // Each score is base stat plus upgrades; stat one is weighed against balance, two against
        // boost and three against special.
        int statOneScore = ( int ) dataCharacter.startingStatOne + ( int ) playerCharacter.statOneUpgradeCounter;
        int statTwoScore = ( int ) dataCharacter.startingStatTwo + ( int ) playerCharacter.statTwoUpgradeCounter;
        int statThreeScore = ( int ) dataCharacter.startingStatThree + ( int ) playerCharacter.statThreeUpgradeCounter;

        int recommendedBalance = this.DataSheet.Levels.GetRecommendedBalanceById( levelIndex );
        int recommendedBoost = this.DataSheet.Levels.GetRecommendedBoostById( levelIndex );
        int recommendedSpecial = this.DataSheet.Levels.GetRecommendedSpecialById( levelIndex );

        bool balanceIsEnough = HasEnough( statOneScore, recommendedBalance );
        bool boostIsEnough = HasEnough( statTwoScore, recommendedBoost );
        bool specialIsEnough = HasEnough( statThreeScore, recommendedSpecial );

        //we need to have all stats high enough
        if ( allEnough )
        {
            return ( balanceIsEnough && boostIsEnough && specialIsEnough );
        }
        //we need just a sum of the stats high enough
        else
        {
            // A surplus in one stat can cover a shortfall in another: scores 4, 6, 3 against 5, 5,
            // 4 give -1 + 1 - 1 = -1, so the check fails.
            int balaceDif = statOneScore - recommendedBalance;
            int boostDif = statTwoScore - recommendedBoost;
            int specialDif = statThreeScore - recommendedSpecial;
            return ( balaceDif + boostDif + specialDif >= 0 );
        }
    }

    /// <summary>
    /// False exactly when some i in 0..19 is at or above rideValue but below recommendedValue,
    /// which amounts to rideValue &gt;= recommendedValue with the recommendation capped at 20: ride
    /// 3 against 5 fails at i = 3, ride 5 against 5 passes, and ride 20 against 25 passes because i
    /// never reaches 20.
    /// </summary>
    private static bool HasEnough( int rideValue, int recommendedValue )
    {
        bool balanceIsEnough = true;
        for ( int i = 0 ; i < 20 ; i++ )
        {
            bool breaksBalance = false;
            int balanceDif = rideValue - i;

            if ( balanceDif <= 0 )
            {
                if ( i < recommendedValue )
                {
                    breaksBalance = true;
                }
            }
            if ( breaksBalance )
            {
                balanceIsEnough = false;
            }
        }
        return balanceIsEnough;
    }

    /// <summary>
    /// The index is a position in AvailableCharacters, so it can differ between editor and build
    /// when unavailable rows exist; -1 when absent.
    /// </summary>
    public int GetCharacterIndexById( string identifier )
    {
        for ( int i = 0 ; i < this.AvailableCharacters.Count ; i++ )
        {
            if ( this.AvailableCharacters[i].identifier == identifier )
            {
                return i;
            }
        }
        return -1;
    }

    public string GetCharacterIdByIndex( int index )
    {
        // An index at or past the end gives null.
        if ( index < this.AvailableCharacters.Count )
        {
            return this.AvailableCharacters[index].identifier;
        }
        return null;
    }

    /// <summary>
    /// Returns the first row that is available, is not sold by IAP, has cellPackIndex -1 and has no
    /// unlock record for the player, or null when every row fails a test.
    /// </summary>
    public string GetNextLockedCharacterIdentifier()
    {
        for ( int i = 0 ; i < this.AvailableCharacters.Count ; i++ )
        {
            DataCharacter dataCharacter = this.AvailableCharacters[i];

            // Needed because in the editor AvailableCharacters also holds rows not flagged
            // available.
            if ( !dataCharacter.available )
            {
                continue;
            }

            if ( !string.IsNullOrEmpty( dataCharacter.iap ) )
            {
                continue;
            }

            if ( dataCharacter.cellPackIndex != -1 )
            {
                continue;
            }

            PlayerCharacterUnlock playerCharacter = this.PlayerData.CharacterUnlocks.GetCharacterById( dataCharacter.identifier );
            if ( playerCharacter != null )
            {
                continue;
            }

            return dataCharacter.identifier;
        }

        return null;
    }

}

/*
 * Holds the daily challenge league rows, sorted by descending unlock level, and maps player levels
 * to leagues. Because of that order, the level lookups return the first row whose unlock level the
 * player has reached, which is the highest league open to them. League enums and row strings are
 * converted with GetLeagueString and GetLeagueEnum, and the current-level checks read
 * DataManager's player data. CheckAndRewardLeagueIfAvailable ties these together on level up,
 * adding a newly reached league to the reward and recording the league held before.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataDailyChallengeLeaguesModel
{
    public List<DataDailyChallengeLeagues> collection = new List<DataDailyChallengeLeagues>();

	#region ------ CONSTRUCTORS

    public DataDailyChallengeLeaguesModel() { }

    public DataDailyChallengeLeaguesModel( List<DataDailyChallengeLeagues> data )
    {
        this.collection = data;
        // Sorts descending, so rows unlocked at 0, 20 and 10 become 20, 10, 0, and a level 15
        // player matches the row at 10 first. The parameterless constructor does no sorting.
        this.collection.Sort( ( DataDailyChallengeLeagues p1, DataDailyChallengeLeagues p2 ) => { return p2.unlockedAtLevel.CompareTo( p1.unlockedAtLevel ); } );
    }

	#endregion

	#region ------ PROPERTIES

    private PlayerData PlayerData
    {
        get { return DataManager.PlayerData; }
    }

	#endregion

    /// <summary>
    /// Enum values without a case map to "NONE".
    /// </summary>
    public static string GetLeagueString( DailyChallengeLeague leagueEnum )
    {
        switch ( leagueEnum )
        {
            case DailyChallengeLeague.Diamond:
                return "Diamond";
            case DailyChallengeLeague.Gold:
                return "Gold";
            case DailyChallengeLeague.Silver:
                return "Silver";
            case DailyChallengeLeague.Bronze:
                return "Bronze";
            default:
                return "NONE";
        }
    }

    /// <summary>
    /// Unrecognised strings, including an empty one, fall back to Bronze, so a missing league reads
    /// the same as Bronze.
    /// </summary>
    public static DailyChallengeLeague GetLeagueEnum( string leagueString )
    {
        switch ( leagueString )
        {
            case "Diamond":
                return DailyChallengeLeague.Diamond;
            case "Gold":
                return DailyChallengeLeague.Gold;
            case "Silver":
                return DailyChallengeLeague.Silver;
            case "Bronze":
                return DailyChallengeLeague.Bronze;
            default:
                return DailyChallengeLeague.Bronze;
        }
    }


    /// <summary>
    /// Returns string.Empty when the level is below every row.
    /// </summary>
    public string GetIdentifierForPlayerLevel( int playerLevel )
    {
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            DataDailyChallengeLeagues data = this.collection[i];
            if ( data == null )
            {
                continue;
            }
            if ( playerLevel >= data.unlockedAtLevel )
            {
                return data.identifier;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Same walk as GetIdentifierForPlayerLevel, but it skips rows with no league name and returns
    /// the league string.
    /// </summary>
    public string GetLeagueStringForPlayerLevel( int playerLevel )
    {
        string result = string.Empty;
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            DataDailyChallengeLeagues data = this.collection[i];
            if ( data == null )
            {
                continue;
            }
            if ( string.IsNullOrEmpty( data.league ) )
            {
                continue;
            }
            if ( playerLevel >= data.unlockedAtLevel )
            {
                result = data.league;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// The first row with the matching league string decides; -1 when no row has it.
    /// </summary>
    public int GetLevelRequiredForLeague( DailyChallengeLeague league )
    {
        string leagueString = GetLeagueString( league );
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            DataDailyChallengeLeagues data = this.collection[i];
            if ( data == null )
            {
                continue;
            }
            if ( data.league != leagueString )
            {
                continue;
            }

            return data.unlockedAtLevel;
        }
        return -1;
    }

    public DailyChallengeLeague GetHighestUnlockedLeague()
    {
        //we pre-sort the collection we have in the model, so we have an int -> league string association that is sorted
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            DataDailyChallengeLeagues data = this.collection[i];
            if ( data == null )
            {
                continue;
            }

            //if we are higher than a certain required level, we can return that string
            if ( this.LeagueIsUnlockedForCurrentLevel( data.league ) )
            {
                return GetLeagueEnum( data.league );
            }
        }

        // Reached when no row's league is unlocked for the current level or the collection is
        // empty.
        return DailyChallengeLeague.Bronze;
    }

    /// <summary>
    /// Same walk as GetLeagueStringForPlayerLevel; an empty result converts to Bronze.
    /// </summary>
    public DailyChallengeLeague GetLeagueUnlockedForLevel( int playerLevel )
    {
        string result = string.Empty;
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            DataDailyChallengeLeagues data = this.collection[i];
            if ( data == null )
            {
                continue;
            }
            if ( string.IsNullOrEmpty( data.league ) )
            {
                continue;
            }
            if ( playerLevel >= data.unlockedAtLevel )
            {
                result = data.league;
                break;
            }
        }
        return GetLeagueEnum( result );
    }

    /// <summary>
    /// Returns the first matching row's localization identifier, or string.Empty when none matches.
    /// </summary>
    public string GetLocalizationStringForLeague( DailyChallengeLeague league )
    {
        string leagueString = GetLeagueString( league );

        if ( string.IsNullOrEmpty( leagueString ) )
        {
            Debug.LogErrorFormat( "Unable to find leage {0} , please check your datasheet settings!!", league );
            return string.Empty;
        }

        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            DataDailyChallengeLeagues data = this.collection[i];
            if ( data == null )
            {
                continue;
            }
            if ( data.league == leagueString )
            {
                return data.localizationIdentifier;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Only the first row named leagueString is checked; if there is none, an error is logged and
    /// false is returned.
    /// </summary>
    private bool LeagueIsUnlockedForLevel( string leagueString, int playerLevel )
    {
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            DataDailyChallengeLeagues data = this.collection[i];
            if ( data == null )
            {
                continue;
            }
            if ( data.league != leagueString )
            {
                continue;
            }

            return playerLevel >= data.unlockedAtLevel;
        }
        Debug.LogErrorFormat( "Can't seem to find league {0} , make sure the datasheet values are correctly set!", leagueString );
        return false;
    }

    public bool LeagueIsUnlockedForCurrentLevel( string leagueString )
    {
        int playerLevel = this.PlayerData.Experience.PlayerLevel;
        return this.LeagueIsUnlockedForLevel( leagueString, playerLevel );
    }

    public bool LeagueIsUnlockedForCurrentLevel( DailyChallengeLeague league )
    {
        int playerLevel = this.PlayerData.Experience.PlayerLevel;
        // Resolves to the public enum overload below, which converts the enum to its string first.
        return this.LeagueIsUnlockedForLevel( league, playerLevel );
    }

    public bool LeagueIsUnlockedForLevel( DailyChallengeLeague league, int playerLevel )
    {
        string leagueString = GetLeagueString( league );
        return this.LeagueIsUnlockedForLevel( leagueString, playerLevel );
    }

    /// <summary>
    /// Compares the row identifier for the new level with the one for PreviousLevel, and changes
    /// levelUpRewards only when the new one is non-empty and different, appending it after a comma
    /// to otherPrizes. The same object is returned either way. With rows at 20, 10 and 0, moving
    /// from level 9 to 10 appends the row-10 identifier.
    /// </summary>
    internal DataReward CheckAndRewardLeagueIfAvailable( int playerLevel, DataReward levelUpRewards )
    {
        string leagueThatWasJustUnlockedIdentifier = this.GetIdentifierForPlayerLevel( playerLevel );

        if ( string.IsNullOrEmpty( leagueThatWasJustUnlockedIdentifier ) || leagueThatWasJustUnlockedIdentifier == this.GetIdentifierForPlayerLevel( this.PlayerData.Experience.PreviousLevel ) )
        {
            return levelUpRewards;
        }

        //append player content rewards to the player
        levelUpRewards.otherPrizes = string.Format( "{0}, {1}", levelUpRewards.otherPrizes, leagueThatWasJustUnlockedIdentifier );

        //store the league that has been just unlocked
        int previousPlayerLevel = this.PlayerData.Experience.PreviousLevel;
        // Records the league held at the previous level, not the new one; a previous level below
        // every row adds string.Empty.
        string leagueThemPlayerAlreadyHas = this.GetLeagueStringForPlayerLevel( previousPlayerLevel );

        this.PlayerData.PreviousDailyChallengeLeaguesRanksUnlockedToday.Add( leagueThemPlayerAlreadyHas );

        return levelUpRewards;
    }
}

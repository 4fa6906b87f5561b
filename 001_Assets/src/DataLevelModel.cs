/*
 * Answers questions about race levels from the sheet's level rows: lookups by id, star counts from
 * finish times, lock state, per-world star totals, and recommended stats and ghost picks. Every
 * lookup is a linear scan by id in which the first matching row wins. An unknown id yields 0,
 * null, an empty string or an empty array rather than an error. Lock checks read the player's
 * fastest times through GameController.PlayerData on each call, so they reflect whatever that
 * object holds at the moment.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataLevelModel
{
    /// <summary>
    /// Stars a non-endless level can award; GetTotalStarsForWorld multiplies the world's level
    /// count by this.
    /// </summary>
    public const int C_StarsPerLevel = 3;

    /// <summary>
    /// Rows stay in sheet order, and that order decides which level comes before another in
    /// LevelShouldBeLocked.
    /// </summary>
    public List<DataLevel> levels = new List<DataLevel>();

	#region ------ CONSTRUCTORS

    public DataLevelModel() { }

    public DataLevelModel( List<DataLevel> data )
    {
        this.levels = data;
    }

	#endregion

	#region ------ PROPERTIES

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

	#endregion

    public DataLevel GetLevelById( int identifier )
    {
        for ( int i = 0 ; i < this.levels.Count ; i++ )
        {
            if ( this.levels[i].id == identifier )
            {
                return this.levels[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the position in the list rather than the id, so LevelShouldBeLocked can reach the
    /// previous row; -1 when absent.
    /// </summary>
    private int GetLevelListIndexById( int identifier )
    {
        for ( int i = 0 ; i < this.levels.Count ; i++ )
        {
            if ( this.levels[i].id == identifier )
            {
                return i;
            }
        }
        return -1;
    }

    public string GetLevelName( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? string.Empty : level.levelName;
    }

    /// <summary>
    /// The times (in seconds) needed for one, two and three stars; a finish at or under a time earns its star.
    /// </summary>
    public long[] GetStarScoreRequirements( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        if ( level == null )
        {
            // An unknown level yields no requirements, which makes GetLevelStarCountByTime return
            // 0 stars.
            return new long[0];
        }
        // The order is one, two, then three stars, and the star count depends on that order.
        return new long[] { ( int ) level.star1ScoreRequired, ( int ) level.star2ScoreRequired, ( int ) level.star3ScoreRequired };
    }

    /// <summary>
    /// Stars for a finish time; no time (zero, negative or float.MaxValue) earns none.
    /// </summary>
    public int GetLevelStarCountByTime( int identifier, float time )
    {
        if ( time <= 0f || time == float.MaxValue )
        {
            return 0;
        }

        // Stars are counted up the list and stop at the first requirement the time misses. With
        // requirements 60, 45, 30 and a time of 50, the first passes (50 <= 60) and the second
        // fails, giving 1 star. A time equal to a requirement still earns it.
        long[] requirements = this.GetStarScoreRequirements( identifier );
        int stars = 0;
        for ( ; stars < requirements.Length ; stars++ )
        {
            if ( time > requirements[stars] )
            {
                break;
            }
        }
        return stars;
    }

    public int GetTicketsToPlayById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : ( int ) level.ticketCost;
    }

    /// <summary>
    /// The player level needed to play the level.
    /// </summary>
    public int GetRequiredLevel( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : ( int ) level.levelsToPlay;
    }

    /// <summary>
    /// A level is locked until it has a time of its own (played or unlocked early) or the level
    /// before it in the sheet has a played one. The first level is never locked.
    /// </summary>
    public bool LevelShouldBeLocked( int identifier )
    {
        // An id missing from the sheet counts as locked.
        int index = this.GetLevelListIndexById( identifier );
        if ( index < 0 )
        {
            return true;
        }

        if ( index == 0 )
        {
            return false;
        }

        // A time stored for this level itself, including the C_MAX_FASTESTTIME_FOR_UNLOCK value,
        // keeps it open even if the previous level was never played.
        if ( this.HasTime( identifier ) )
        {
            return false;
        }

        // Otherwise the previous row must have a played time; a stored
        // C_MAX_FASTESTTIME_FOR_UNLOCK there does not open this level.
        return !this.HasTime( this.levels[index - 1].id, true );
    }

    private bool HasTime( int identifier, bool played = false )
    {
        // With no player data no time exists, so every level after the first is locked.
        if ( this.PlayerData == null )
        {
            return false;
        }
        float time = this.PlayerData.LevelScores.GetLevelFastestTimeById( identifier );
        // Zero, negative and float.MaxValue mean no time; with played set, a time equal to
        // C_MAX_FASTESTTIME_FOR_UNLOCK is also rejected.
        return time > 0f && time != float.MaxValue && !( played && time == Constants.C_MAX_FASTESTTIME_FOR_UNLOCK );
    }

    /// <summary>
    /// Takes a level id and returns its worldId, or 0 for an unknown level.
    /// </summary>
    public int GetWorldIndexForLevelIndex( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : ( int ) level.worldId;
    }

    public int GetLevelCountForWorld( int worldIndex )
    {
        int count = 0;
        for ( int i = 0 ; i < this.levels.Count ; i++ )
        {
            // Endless levels are left out of the count, so they add nothing to the world's star
            // total.
            if ( this.levels[i].worldId == worldIndex && !( bool ) this.levels[i].isEndlessLevel )
            {
                count++;
            }
        }
        return count;
    }

    public int GetTotalStarsForWorld( int worldIndex )
    {
        // Example: a world with 8 regular levels and one endless level gives 8 * 3 = 24 stars.
        return this.GetLevelCountForWorld( worldIndex ) * C_StarsPerLevel;
    }

    /// <summary>
    /// The recommended getters return 0 for an unknown id. CheckRecommendedStats in DataRideModel
    /// compares a ride against the acceleration, speed and strength values.
    /// </summary>
    public int GetRecommendedBalanceById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : level.characterBalance;
    }

    public int GetRecommendedBoostById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : level.characterBoost;
    }

    public int GetRecommendedSpecialById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : level.characterSpecial;
    }

    public int GetRecommendedAccelerationById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : level.rideAcceleration;
    }

    public int GetRecommendedSpeedById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : level.rideSpeed;
    }

    public int GetRecommendedStrengthById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? 0 : level.rideStrength;
    }

    /// <summary>
    /// The string getters return null, not an empty string, for an unknown id.
    /// </summary>
    public string GetRecommendedRideById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? null : level.recommendedRide;
    }

    public string GetRecommendedCharacterById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? null : level.recommendedCharacter;
    }

    public string GetRecommendedMaleCharacterById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? null : level.recommendedMale;
    }

    public string GetRecommendedFemaleCharacterById( int identifier )
    {
        DataLevel level = this.GetLevelById( identifier );
        return level == null ? null : level.recommendedFemale;
    }

    /// <summary>
    /// The level's ghost rides as its recommended character.
    /// </summary>
    public string GetGhostCharacterIdForLevel( int identifier )
    {
        return this.GetRecommendedCharacterById( identifier );
    }

    /// <summary>
    /// The level's ghost rides its recommended ride.
    /// </summary>
    public string GetGhostRideIdForLevel( int identifier )
    {
        return this.GetRecommendedRideById( identifier );
    }
}

/*
 * Looks up general data rows by identifier and turns their reward data into star counts and XP,
 * gold and ticket values. Star counting picks a requirement array by game mode and walks it with
 * CheckStarAwarded until a star is missed. The XP and gold methods build identifiers such as
 * level_star1_reward from GetLevelTypeStringFormat. They sum the matching rows' rewards, read
 * through GameController's data sheet rather than this instance's collection.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataGeneralModel
{
    public List<DataGeneral> collection = new List<DataGeneral>();

	#region ------ CONSTRUCTORS

    public DataGeneralModel() { }

    public DataGeneralModel( List<DataGeneral> data ) : base()
    {
        this.collection = data;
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
	/// Returns the first exact identifier match, or null.
	/// </summary>
	public DataGeneral GetById( string identifier )
	{
		for( int i = 0 ; i < this.collection.Count ; i++ )
		{
			if( this.collection[i].identifier == identifier )
			{
				return this.collection[i];
			}
		}
		return null;
	}

	public List<SingleReward> GetSingleRewardCollectionById( string identifier )
	{
        DataGeneral item = GetById(identifier);
		if( item == null || item.rewardData == null )
		{
			// A missing row or missing reward data yields a new empty list instead of null.
			return new List<SingleReward>( );
		}

		return item.rewardData.CreateRewardCollection( );
	}

    //levelType could be course levels, endless mode or user created levels
    public int GetStarsRewarded( GameMode levelType, float value )
    {
        // Only Normal, Multiplayer and UserCreated set requirements; any other mode leaves null
        // and earns 0 stars.
        long[] requirements = null;
        if ( levelType == GameMode.Normal )
        {
            // Normal mode reads the player's currently selected level, not a level passed in.
            requirements = DataSheet.Levels.GetStarScoreRequirements( this.PlayerData.selectedLevelIndex );
        }

        if ( levelType == GameMode.Multiplayer )
        {
            requirements = DataSheet.Settings.GetEndlessStarRequirements();
        }

        if ( levelType == GameMode.UserCreated )
        {
            requirements = DataSheet.Settings.GetUCLStarRequirements();
        }

        int starCount = 0;
        if ( requirements == null )
        {
            return starCount;
        }
        // Counts stars in order and stops at the first unmet requirement: Normal with requirements
        // 60, 45, 30 and value 50 meets 60, misses 45 and returns 1 without checking 30.
        for ( ; starCount < requirements.Length ; starCount++ )
        {
            if ( !this.CheckStarAwarded( levelType, value, requirements[starCount] ) )
            {
                break;
            }
        }
        
        return starCount;
    }

    //NOTE: use this method for checking for standard gameplay and for RD, also important for course level and endless runner as they are using the same system. @see GetStarsRewarded
    private bool CheckStarAwarded( GameMode levelType, float value, long requirement )
    {
        // Normal and UserCreated treat lower values as better; every other mode needs the value to
        // reach the requirement.
        if ( levelType == GameMode.Normal || levelType == GameMode.UserCreated)
        {
            return value <= requirement;
        }

        return value >= requirement;
    }


    public ObscuredInt GetSingleXPRewardForStar( int starNumber, GameMode levelType )
    {
        string levelTypeStringFormat = this.GetLevelTypeStringFormat( levelType );

        // Star numbers other than 1, 2 or 3 give 0; the row for each built identifier is required,
        // as its rewardData is read directly.
        if ( starNumber == 1 )
        {
            string identifier = string.Format( levelTypeStringFormat, "1" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            return rewardData.xpAmount;
        }

        if ( starNumber == 2 )
        {
            string identifier = string.Format( levelTypeStringFormat, "2" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            return rewardData.xpAmount;
        }

        if ( starNumber == 3 )
        {
            string identifier = string.Format( levelTypeStringFormat, "3" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            return rewardData.xpAmount;
        }

        return 0;
    }

    public ObscuredInt GetTotalXPRewardForStars( int starCount, GameMode levelType )
    {
        //special case for Daily Challenge
        if ( levelType == GameMode.DailyChallenge )
        {
            return 0;
        }

        string levelTypeStringFormat = this.GetLevelTypeStringFormat( levelType );

        ObscuredInt totalXPforStars = 0;

        // Sums are cumulative: starCount 2 adds the star 1 and star 2 rows, and any count above 3
        // still stops at three rows.
        if ( starCount > 0 )
        {
            string identifier = string.Format( levelTypeStringFormat, "1" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            totalXPforStars += rewardData.xpAmount;
        }

        if ( starCount > 1 )
        {
            string identifier = string.Format( levelTypeStringFormat, "2" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            totalXPforStars += rewardData.xpAmount;
        }

        if ( starCount > 2 )
        {
            string identifier = string.Format( levelTypeStringFormat, "3" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            totalXPforStars += rewardData.xpAmount;
        }

        return totalXPforStars;
    }

    /// <summary>
    /// There is no DailyChallenge case here, so that mode uses the level_star format from
    /// GetLevelTypeStringFormat.
    /// </summary>
    public ObscuredInt GetTotalGoldRewardForStars( int starCount, GameMode levelType )
    {
        string levelTypeStringFormat = this.GetLevelTypeStringFormat( levelType );

        ObscuredInt totalGold = 0;

        if ( starCount > 0 )
        {
            string identifier = string.Format( levelTypeStringFormat, "1" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            totalGold += rewardData.goldAmount;
        }

        if ( starCount > 1 )
        {
            string identifier = string.Format( levelTypeStringFormat, "2" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            totalGold += rewardData.goldAmount;
        }

        if ( starCount > 2 )
        {
            string identifier = string.Format( levelTypeStringFormat, "3" );
            DataReward rewardData = this.DataSheet.General.GetById( identifier ).rewardData;
            totalGold += rewardData.goldAmount;
        }

        return totalGold;
    }

    public int GetTicketCostByIdentifier( string identifier )
    {
        DataGeneral dataGeneral = this.GetById( identifier );

        if ( dataGeneral == null )
        {
            // -1 for a missing row or missing reward data.
            return -1;
        }

        if ( dataGeneral.rewardData == null )
        {
            return -1;
        }

        int amount = dataGeneral.rewardData.ticketAmount;
        return amount;
    }

    public string GetLevelTypeStringFormat( GameMode levelType )
    {
        string levelTypeStringFormat = null;

        // Multiplayer shares the level format with Normal, and any mode not named below falls back
        // to it too.
        if ( levelType == GameMode.Normal || levelType == GameMode.Multiplayer )
        {
            levelTypeStringFormat = "level_star{0}_reward";
        }

        else if ( levelType == GameMode.Bonus )
        {
            levelTypeStringFormat = "bonus_star{0}_reward";
        }
        else if ( levelType == GameMode.UserCreated )
        {
            levelTypeStringFormat = "ugc_level_star{0}_reward";
        }
        else
        {
            levelTypeStringFormat = "level_star{0}_reward";
        }
        return levelTypeStringFormat;
    }

}

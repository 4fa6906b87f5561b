/*
 * Finds daily challenge reward rows by league and finishing rank, returning the first matching row
 * and exposing its diamond amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataDailyChallengeRewardModel
{
    public List<DataDailyChallengeReward> collection = new List<DataDailyChallengeReward>();

	#region ------ CONSTRUCTORS

    public DataDailyChallengeRewardModel() { }

    public DataDailyChallengeRewardModel( List<DataDailyChallengeReward> data )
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

	public DataDailyChallengeReward GetByRankAndLeague( int rank, DailyChallengeLeague league )
	{
        string leagueString = DataDailyChallengeLeaguesModel.GetLeagueString( league );
        
		for( int i = 0 ; i < this.collection.Count ; i++ )
		{
            DataDailyChallengeReward item = this.collection[i];
			if( item == null )
			{
				continue;
			}
			if( item.league != leagueString )
			{
				continue;
			}
			// A -1 bound leaves that side open: minimum 11 with maximum -1 matches any rank from
			// 11 up, while minimum 1 with maximum 10 matches ranks 1 to 10.
			if( rank >= item.minimumRank || item.minimumRank == -1 )
			{
				if( rank <= item.maximumRank || item.maximumRank == -1 )
				{
					return item;
				}
			}
		}
		return null;
	}

    public int GetDiamondsByRankAndLeague( int rank, DailyChallengeLeague league )
    {
        var dailyReward = GetByRankAndLeague( rank, league );

        // -1 marks a missing row or reward data, so it stays distinct from a real amount of 0.
        if ( dailyReward == null || dailyReward.rewardData == null )
        {
            return -1;
        }

        return dailyReward.rewardData.diamondAmount;
    }
}

/*
 * Sorts chest reward rows into one list per chest type and draws rewards from them. InitChests
 * splits data into the per-type lists, and the public methods call it again until it has
 * succeeded. GenerateRandomChestRewards decides by chest type where rewards come from: weighted
 * draws from those lists for Time, Race and Bronze, the next locked character for Silver, the next
 * locked ride for Gold. When nothing is found, it falls back to a gold row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataChestModel
{
    public List<DataChestRewardRow> data;
    /// <summary>
    /// Keyed by the five chest types added in the constructors; Unknown has no entry.
    /// </summary>
    private Dictionary<ChestType, List<DataChestRewardRow>> chestRewards;
    /// <summary>
    /// Set only after a non-empty data list has been split, so a model with empty data tries again
    /// on later calls.
    /// </summary>
    private bool didInitChests;

	#region ------ CONSTRUCTORS

    public DataChestModel() : base( )
    {
        data = new List<DataChestRewardRow>( );
        Dictionary<ChestType, List<DataChestRewardRow>> chestRewards = new Dictionary<ChestType, List<DataChestRewardRow>>( );
        chestRewards.Add( ChestType.Time, new List<DataChestRewardRow>( ) );
        chestRewards.Add( ChestType.Race, new List<DataChestRewardRow>( ) );
        chestRewards.Add( ChestType.Bronze, new List<DataChestRewardRow>( ) );
        chestRewards.Add( ChestType.Silver, new List<DataChestRewardRow>( ) );
        chestRewards.Add( ChestType.Gold, new List<DataChestRewardRow>( ) );

        this.chestRewards       = chestRewards;
        // data is empty here, so InitChests returns early and leaves didInitChests false.
        this.InitChests( );
    }

    public DataChestModel( List<DataChestRewardRow> data ) : base( )
    {
        this.data = new List<DataChestRewardRow>( );
        Dictionary<ChestType, List<DataChestRewardRow>> chestRewards = new Dictionary<ChestType, List<DataChestRewardRow>>( );

        chestRewards.Add( ChestType.Time, new List<DataChestRewardRow>() );
        chestRewards.Add( ChestType.Race, new List<DataChestRewardRow>() );
        chestRewards.Add( ChestType.Bronze, new List<DataChestRewardRow>() );
        chestRewards.Add( ChestType.Silver, new List<DataChestRewardRow>() );
        chestRewards.Add( ChestType.Gold, new List<DataChestRewardRow>() );

        this.chestRewards = chestRewards;

        // data has to be assigned before InitChests runs, since the split reads it.
        this.data = data;
        this.InitChests( );
    }

	#endregion

	#region ------ PROPERTIES

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

	#endregion

    /// <summary>
    /// Initializes a list of items for all the different chests.
    /// </summary>
    private void InitChests()
    {
        if ( this.didInitChests )
        {
            return;
        }

        if ( this.data == null || this.data.Count == 0 )
        {
            return;
        }

        // A row with several non-zero chances goes into several lists; the flag is set before the
        // loop so the split happens once.
        this.didInitChests = true;
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( this.data[i].chanceTime != 0 )
	        {
                this.chestRewards[ChestType.Time].Add( this.data[i] );
	        }

            if ( this.data[i].chanceRace != 0 )
	        {
                this.chestRewards[ChestType.Race].Add( this.data[i] );
	        }

            if ( this.data[i].chanceBronze != 0 )
	        {
                this.chestRewards[ChestType.Bronze].Add( this.data[i] );
	        }

            if ( this.data[i].chanceSilver != 0 )
	        {
                this.chestRewards[ChestType.Silver].Add( this.data[i] );
	        }

            if ( this.data[i].chanceGold != 0 )
	        {
                this.chestRewards[ChestType.Gold].Add( this.data[i] );
	        }
        }
    }

    public DataReward GenerateRandomChestRewards(ChestType chestType)
    {
        if (!this.didInitChests)
        {
            this.InitChests();
        }

        if (this.data == null || this.data.Count == 0)
        {
            return new DataReward();
        }

        // The loop allows five attempts per wanted reward: for 3 rewards it tries at most 15 times
        // and stops early once 3 rows are held. With 0 rewards it does not run, and the gold
        // fallback is used.
        int numberOfRewards = this.DataSheet.Settings.GetChestRewardCount(chestType);
        List<DataChestRewardRow> tempRowReward = new List<DataChestRewardRow>(numberOfRewards);
        for (int i = numberOfRewards*5; tempRowReward.Count != numberOfRewards && i > 0; i--)
        {
            DataChestRewardRow tempRow = null;
            
            switch (chestType)
            {
                case ChestType.Unknown:
                    break;
                case ChestType.Time:
                case ChestType.Race:
                case ChestType.Bronze:
                    tempRow = this.GetRandomChestRow(chestType);
                    break;
                case ChestType.Silver:
                    // Silver and Gold yield a row only while the list is still empty, so they give
                    // at most one reward.
                    if (tempRowReward.Count == 0)
                    {
                        tempRow = new DataChestRewardRow(this.DataSheet.Characters.GetNextLockedCharacterIdentifier(), 1);
                    }
                    break;
                case ChestType.Gold:
                    if (tempRowReward.Count == 0)
                    {
                        tempRow = new DataChestRewardRow( this.DataSheet.Rides.GetNextLockedRideIdentifier(), 1 );
                    }
                    break;
                default:
                    break;
            }

            // Null results and rows that Contains already finds are skipped, which is why the loop
            // needs spare attempts.
            if (tempRow != null && !tempRowReward.Contains(tempRow))
            {
                tempRowReward.Add(tempRow);
            }
        }

        //if we could not find a reward for some reason, make it good old coins instead.
        if ( tempRowReward.Count == 0 )
        {
            // Compensation stays 1 unless the setting parses as a positive integer.
            int defaultCompensationValue = 1; // just giving him this much gold
            int tempCompensationValue = 0;
            string tempString = GameController.DataSheet.Settings.Get( "chest_duplicate_gold_compensation" );
            if ( !string.IsNullOrEmpty( tempString ) && Int32.TryParse( tempString, out tempCompensationValue ) && tempCompensationValue > 0 )
            {
                defaultCompensationValue = tempCompensationValue;
            }
            tempRowReward.Add( new DataChestRewardRow( "gold", defaultCompensationValue ) );
        }
        return new DataReward(tempRowReward);
    }

    /// <summary>
    /// Weighted draw: chances 10, 30 and 60 total 100, UnityEngine.Random.Range(0, 100) gives 0 to
    /// 99, and a roll of 25 passes the running sums 10 and then 40, so the second row is returned.
    /// </summary>
    public DataChestRewardRow GetRandomChestRow(ChestType chestType)
    {
        if (!this.didInitChests)
        {
            this.InitChests();
        }

        // chestType must be one of the five keys, since the indexer throws for any other value,
        // such as Unknown.
        List<DataChestRewardRow> data = this.chestRewards[chestType];
        if (data == null || data.Count == 0)
        {
            Debug.LogError("Chest not found!");
            return null;
        }

        int totalRolls = 0;
        int i;
        for (i = 0; i < data.Count; i++)
        {
            totalRolls += data[i].GetChanceForType(chestType);
        }

        int randomResult = UnityEngine.Random.Range(0, totalRolls);

        totalRolls = 0;

        for (i = 0; i < data.Count; i++)
        {
            totalRolls += data[i].GetChanceForType(chestType);

            if (totalRolls > randomResult)
            {
                return data[i];
            }
        }

        return null;
    }
}

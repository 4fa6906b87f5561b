/*
 * Serves ride data from the sheet, filtered to the rides marked available, and combines it with
 * the player's ride unlocks and the level sheet's recommended stats. The available list is built
 * lazily and every lookup goes through it. In a build, rides not marked available therefore behave
 * as if absent, while in the editor all rows show. Player state comes from
 * GameController.PlayerData and level recommendations from GameController.DataSheet on each call.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataRideModel
{
    public List<DataRide> rides = new List<DataRide>();

    /// <summary>
    /// Cache behind AvailableRides; null until first read.
    /// </summary>
    private List<DataRide> availableRides;

	#region ------ CONSTRUCTORS

    public DataRideModel() { }

    public DataRideModel( List<DataRide> data )
    {
        this.rides = data;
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
    /// NOTE: use this property instead of rides if you don't want editor only rides to show
    /// </summary>
    public List<DataRide> AvailableRides
    {
        get
        {
            // The list is built on first read and kept, so rides replaced or added after that are
            // not picked up.
            if ( this.availableRides == null )
            {
                this.availableRides = new List<DataRide>();
                for ( int i = 0 ; i < this.rides.Count ; i++ )
                {
                    // In the editor every row passes, including those not marked available.
                    if ( this.rides[i].available || UnityEngine.Application.isEditor )
                    {
                        this.availableRides.Add( this.rides[i] );
                    }
                }
            }
            return this.availableRides;
        }
    }

    public DataRide First
    {
        get
        {
            if ( this.AvailableRides == null || this.AvailableRides.Count == 0 )
            {
                return null;
            }

            return this.AvailableRides[0];
        }
    }

	#endregion

    /// <summary>
    /// Searches the available rides only, so in a build an unavailable ride returns null.
    /// </summary>
    public DataRide GetRideById( string identifier )
    {
        for ( int i = 0 ; i < this.AvailableRides.Count ; i++ )
        {
            if ( ( string ) this.AvailableRides[i].identifier == identifier )
            {
                return this.AvailableRides[i];
            }
        }
        return null;
    }

    public DataRide GetRideByIAP( string iap )
    {
        for ( int i = 0 ; i < this.AvailableRides.Count ; i++ )
        {
            if ( ( string ) this.AvailableRides[i].iap == iap )
            {
                return this.AvailableRides[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a list of rides that can be purchased by gold without a level requirement.
    /// </summary>
    public List<DataRide> GetUnlockedByDefault()
    {
        List<DataRide> rides = new List<DataRide>();
        for ( int i = 0 ; i < this.AvailableRides.Count ; i++ )
        {
            if ( this.AvailableRides[i].goldUnlockLevel == 0 )
            {
                rides.Add( this.AvailableRides[i] );
            }
        }
        return rides;
    }

    /// <summary>
    /// Checks stats agains recommended stats on level
    /// </summary>
    public bool CheckRecommendedStats( string identifier, int levelIndex, bool allEnough = false )
    {
        DataRide dataRide = this.GetRideById( identifier );
        // The check fails for an id the sheet does not know and for a ride the player has no
        // unlock record for.
        PlayerRideUnlock playerRide = this.PlayerData.RideUnlocks.GetRideById( identifier );

        if ( dataRide == null || playerRide == null )
        {
            return false;
        }
        // Each current stat is the sheet's starting value plus the player's upgrades. Stat one is
        // matched with acceleration, stat two with speed and stat three with strength.
        int statOneScore = ( int ) dataRide.startingStatOne + ( int ) playerRide.statOneUpgradeCounter;
        int statTwoScore = ( int ) dataRide.startingStatTwo + ( int ) playerRide.statTwoUpgradeCounter;
        int statThreeScore = ( int ) dataRide.startingStatThree + ( int ) playerRide.statThreeUpgradeCounter;

        // The levelIndex argument is used as a level id; an unknown level gives 0 for all three
        // recommendations.
        int recommendedAcceleration = this.DataSheet.Levels.GetRecommendedAccelerationById( levelIndex );
        int recommendedSpeed = this.DataSheet.Levels.GetRecommendedSpeedById( levelIndex );
        int recommendedStrength = this.DataSheet.Levels.GetRecommendedStrengthById( levelIndex );

        //we need to have all stats high enough
        if ( allEnough )
        {
            return statOneScore >= recommendedAcceleration && statTwoScore >= recommendedSpeed && statThreeScore >= recommendedStrength;
        }

        //we need just a sum of the stats high enough
        int accelerationDif = statOneScore - recommendedAcceleration;
        // In sum mode a surplus in one stat covers a shortfall in another: stats 5, 3, 4 against
        // 4, 4, 4 give 1 - 1 + 0 = 0, which passes, while allEnough would fail on speed.
        int speedDif = statTwoScore - recommendedSpeed;
        int strengthDif = statThreeScore - recommendedStrength;
        return ( accelerationDif + speedDif + strengthDif >= 0 );
    }

    public string GetNextLockedRideIdentifier()
    {
        for ( int i = 0 ; i < this.AvailableRides.Count ; i++ )
        {
            DataRide dataRide = this.AvailableRides[i];

            // This check is needed because in the editor AvailableRides also holds rides not
            // marked available.
            if ( !dataRide.available )
            {
                continue;
            }

            // Rides with an IAP and rides with a cellPackIndex other than -1 are skipped.
            if ( !string.IsNullOrEmpty( dataRide.iap ) )
            {
                continue;
            }

            if ( dataRide.cellPackIndex != -1 )
            {
                continue;
            }

            // Any unlock record means the player already has the ride. The first ride in sheet
            // order without one is returned, or null when none is left.
            PlayerRideUnlock playerRide = this.PlayerData.RideUnlocks.GetRideById( dataRide.identifier );
            if ( playerRide != null )
            {
                continue;
            }

            return dataRide.identifier;
        }

        return null;
    }
}

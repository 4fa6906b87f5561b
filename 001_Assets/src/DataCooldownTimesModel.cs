using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataCooldownTimesModel
{
    public List<DataCooldownTime> collection = new List<DataCooldownTime>();

    private const string goldIncrementIdentifier = "gold_chest_duration_increase_per_open";
    private const string goldMaxIdentifier = "gold_chest_max_open_duration";

    #region Constructors

    public DataCooldownTimesModel() { }

    public DataCooldownTimesModel( List<DataCooldownTime> cooldownTimes )
    {
        collection = cooldownTimes;
    }

    #endregion

    #region Properties

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

	#endregion

	public TimeSpan GetTimeById( string identifier )
    {
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            if ( this.collection[i].identifier == identifier )
            {
                return new TimeSpan( 0, 0, ( int ) this.collection[i].timeInSeconds );
            }
        }
        return new TimeSpan( );
    }

    /// <summary>
    /// Returns the TimeSpan for a gold chest opened numberOfChestsOpened times.
    /// </summary>
    /// <param name="numberOfChestsOpened">How many gold chests have been open straight in a row</param>
    /// <returns>TimeSpan after which the gold chest can be opened again.</returns>
    public TimeSpan GetGoldChestTimePerTimesOpened(int numberOfChestsOpened)
    {
        int amountPerTime = this.GetSecondsById(goldIncrementIdentifier);
        int maximumTime = this.GetSecondsById(goldMaxIdentifier);

        numberOfChestsOpened = Mathf.Clamp( numberOfChestsOpened, 1, int.MaxValue );
        
        TimeSpan timeToAdd = new TimeSpan(0, 0, Mathf.Clamp( amountPerTime * numberOfChestsOpened, 0, maximumTime ) );

        return timeToAdd;
    }

    public int GetSecondsById( string identifier )
    {
        for ( int i = 0 ; i < this.collection.Count ; i++ )
        {
            if ( this.collection[i].identifier == identifier )
            {
                return ( int ) this.collection[i].timeInSeconds;
            }
        }
        return 0;
    }

    /// <summary>
    /// Reset cooldowns for time-limited offers. Should be called when we want to reset a cooldown, big purchase etc.
    /// </summary>
    public void StartTimeLimitedOffers( bool ignoreIfHasAlreadyBought, bool onlyResetAfterThreshold = true )
    {
        //it can be that we still dont know if we are in tutorial, lets not skip the next time if its going to be true
        if ( TutorialManager.TutorialState != -1 )
        {
            return;
        }

        //check the IAP packs
        for ( int i = 0 ; i < DataSheet.IAPPacks.data.Count ; i++ )
        {
            DataIAPPack tempPack = DataSheet.IAPPacks.data[i];
            //if one has a limited offer key
            if ( !string.IsNullOrEmpty( tempPack.limitedOfferKey ) )
            {
                //if we dont want to reset purchased packs and user has purchases it this one, dont reset
                if ( ignoreIfHasAlreadyBought && PlayerData.lastBoughtOffersPerGameVersion.Contains( tempPack.iap ) )
                {
                    continue;
                }

                //if we skip if time is not up and the time is not up
                if ( onlyResetAfterThreshold && PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown( tempPack.limitedOfferKey ) > 1200 )
                {
                    continue;
                }

                //reset the cooldown
                PlayerData.CooldownTimes.SetCooldownUtcNow( tempPack.limitedOfferKey );
            }
        }

        //check the store items
        for ( int i = 0 ; i < DataSheet.StoreItems.data.Count ; i++ )
        {
            DataStoreItem tempItem = DataSheet.StoreItems.data[i];
            //if one has a limited offer key
            if ( !string.IsNullOrEmpty( tempItem.limitedOfferKey ) )
            {
                //if we dont want to reset purchased items and user has purchases it this one, dont reset
                if ( ignoreIfHasAlreadyBought && PlayerData.lastBoughtOffersPerGameVersion.Contains( tempItem.iap ) )
                {
                    continue;
                }

                //if we skip if time is not up and the time is not up
                if ( onlyResetAfterThreshold && PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown( tempItem.limitedOfferKey ) > 1200 )
                {
                    continue;
                }

                //reset the cooldown
                PlayerData.CooldownTimes.SetCooldownUtcNow( tempItem.limitedOfferKey );
            }
        }
    }

    /// <summary>
    /// Resets the rate app state so the rate app flow can be shown again.
    /// </summary>
    public void ResetRateAppState()
    {
        PlayerData.DidUserRateApp = false;
        PlayerData.shownIdsForRateAppTeases.Clear();
    }

}

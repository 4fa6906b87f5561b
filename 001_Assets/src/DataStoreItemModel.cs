using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataStoreItemModel
{
    public List<DataStoreItem> data = new List<DataStoreItem>();

	#region ------ CONSTRUCTORS

    public DataStoreItemModel() { }

    public DataStoreItemModel( List<DataStoreItem> data )
    {
        this.data = data;
    }

	#endregion

    /// <summary>
    /// The item sold under the IAP product id, regular or limited-offer.
    /// </summary>
    public DataStoreItem GetStoreItemByIAP( string iap )
    {
        if ( string.IsNullOrEmpty( iap ) )
        {
            return null;
        }

        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( ( string ) this.data[i].iap == iap || ( string ) this.data[i].limitedOfferIap == iap )
            {
                return this.data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The IAP product id of the item that carries the limited offer key, or null.
    /// </summary>
    public string GetStoreIAPByLimitedOffeyKey( string limitedOfferKey )
    {
        for ( int i = 0 ; i < this.data.Count ; i++ )
        {
            if ( this.data[i].limitedOfferKey == limitedOfferKey )
            {
                return this.data[i].iap;
            }
        }
        return null;
    }
}

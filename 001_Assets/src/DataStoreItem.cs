/*
 * Turns one raw store row into a store item, copying every column across. The int fields and the
 * category and IAP strings become obscured values on assignment, while name, description, offer
 * key and discount stay plain strings.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataStoreItem
{
    public ObscuredInt id;
    public ObscuredString category;
    public string name;
    public ObscuredInt value;
    public string description;
    public ObscuredInt costDiamonds;
    public ObscuredInt costGold;
    public ObscuredString iap;
    public ObscuredString limitedOfferIap;
    public string limitedOfferKey;
    public string discount;

    public DataStoreItem(RawDataSheet.RawDataStoreItem data)
    {
        this.id = data.id;
        this.category = data.category;
        this.name = data.name;
        this.value = data.value;
        this.description = data.description;
        this.costDiamonds = data.costDiamonds;
        this.costGold = data.costGold;
        this.iap = data.iap;
        this.limitedOfferIap = data.limitedOfferIap;
        this.limitedOfferKey = data.limitedOfferKey;
        this.discount = data.discount;
    }
}

/*
 * Holds the display and pricing values for one store entry, with each field kept in an anti-cheat
 * obscured type. Each constructor builds a different kind of entry: a bare IAP product, an IAP
 * pack, a reward-video cell, a no-ads cell, or an item from the store data sheet. Real-money
 * prices come from Unity IAP product metadata, either in the pack constructor or later through
 * ApplyIAPData. A product that can't be found falls back to a localized buy label. Currency costs
 * are set to zero wherever a real-money price is applied.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;

public class StoreProductData
{
    public ObscuredString category;
    public ObscuredString title;
    public ObscuredInt value;
    public ObscuredString description;
    public ObscuredString oldMoneyCost;
    public ObscuredString moneyCost;
    public ObscuredInt diamondCost;
    public ObscuredInt goldCost;
    public ObscuredString limitedOfferKey;
    public ObscuredString limitedOfferIap;
    public ObscuredString iap;
    public ObscuredString productImagePath;
    public ObscuredString discount;
    public DataIAPPack pack;

    private PlayerData PlayerData => GameController.PlayerData;

    /// <summary>
    /// Only the four given values are set; every other field stays null or zero.
    /// </summary>
    public StoreProductData(string iap, string moneyCost = "", int diamondCost = 0, int goldCost = 0)
    {
        this.iap = iap;
        this.moneyCost = moneyCost;
        this.diamondCost = diamondCost;
        this.goldCost = goldCost;
    }

    public StoreProductData(DataIAPPack pack)
    {
        // oldIap starts as the pack's old-price product, so the pack can show a former price
        // beside the current one.
        string oldIap = pack.iapOldPrice;

        category = "pack";
        title = TSLocalization.Instance.GetTranslation(pack.titleKey, false);
        iap = pack.iap;
        diamondCost = 0;
        goldCost = 0;

        // While the limited-offer key is on cooldown in the player's data, the offer product is
        // sold and the regular pack product supplies the old price. Both the key and the offer IAP
        // must be non-empty for this to happen.
        if (
            !string.IsNullOrEmpty(pack.limitedOfferKey) &&
            !string.IsNullOrEmpty(pack.limitedOfferIap) &&
            PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey))
        {
            iap = pack.limitedOfferIap;
            oldIap = pack.iap;
        }

        Product iapItem = UnityIAP.GetProductByIAPId(iap);

        Product oldIapItem = UnityIAP.GetProductByIAPId(oldIap);

        // A product that Unity IAP doesn't return gets the localized buy label in place of a price
        // and no old price, and its description stays unset.
        if (iapItem != null)
        {
            description = iapItem.metadata.localizedDescription;
            moneyCost = iapItem.metadata.localizedPriceString;

            if (oldIapItem != null)
            {
                oldMoneyCost = oldIapItem.metadata.localizedPriceString;
            }
        }
        else
        {
            moneyCost = TSLocalization.Instance.GetTranslation("common_buy_btn", false);

            oldMoneyCost = null;
        }

        this.pack = pack;
    }

    /// <summary>
    /// Only true is accepted; false throws. The title is the gold reward amount for watching a
    /// video, or empty when the general entry is missing.
    /// </summary>
    public StoreProductData(bool isVideoCell)
    {
        if (isVideoCell)
        {
            category = "video";
            productImagePath = "video";

            DataGeneral dataGeneral = GameController.DataSheet.General.GetById("advertisement_watchvideo_store");
            if (dataGeneral != null)
            {
                title = dataGeneral.rewardData.goldAmount.ToString();
            }
            else
            {
                title = string.Empty;
            }
        }
        else
        {
            throw new System.Exception("This should never be raised! You did something wrong :(");
        }
    }

    /// <summary>
    /// Accepts only "noads"; any other string throws.
    /// </summary>
    public StoreProductData(string misc)
    {
        if (misc == "noads")
        {
            category = "noads";
            productImagePath = "noads";
            title = TSLocalization.Instance.GetTranslation("remove_ads_title_txt", true);
        }
        else
        {
            throw new System.Exception("This should never be raised! You did something wrong :(");
        }
    }

    /// <summary>
    /// Money prices stay null here; ApplyIAPData fills them in later. isVideoCell is not read.
    /// </summary>
    public StoreProductData(DataStoreItem item, string productImagePath, bool isVideoCell = false)
    {
        category = item.category;
        // Tickets show a localized label instead of their value. Every other category uses the
        // numeric value as its title.
        if (category == "diamonds")
        {
            title = item.value.ToString();
        }
        else if (category == "gold")
        {
            title = item.value.ToString();
        }
        else if (category == "tickets")
        {
            string translation = TSLocalization.Instance.GetTranslation("menu_store_refilltickets_item_txt", false);
            title = translation;
        }
        else
        {
            title = item.value.ToString();
        }
        value = item.value;
        description = item.description;
        moneyCost = null;
        oldMoneyCost = null;
        diamondCost = item.costDiamonds;
        goldCost = item.costGold;
        iap = item.iap;
        limitedOfferKey = item.limitedOfferKey;
        limitedOfferIap = item.limitedOfferIap;
        discount = item.discount;
        this.productImagePath = productImagePath;
    }

    public void ApplyIAPData(Product iapItem, Product oldIapItem)
    {
        // Without a product, the entry shows the buy label as both description and price and
        // clears iap.
        if (iapItem == null)
        {
            description = TSLocalization.Instance.GetTranslation("common_buy_btn", false);
            moneyCost = TSLocalization.Instance.GetTranslation("common_buy_btn", false);
            oldMoneyCost = null;
            iap = null;
            return;
        }
        category = "diamonds";
        description = iapItem.metadata.localizedDescription;
        if (oldIapItem != null)
        {
            oldMoneyCost = iapItem.metadata.localizedPriceString;
            iap = oldIapItem.definition.id;
            moneyCost = oldIapItem.metadata.localizedPriceString;
        }
        else
        {
            iap = iapItem.definition.id;
            oldMoneyCost = null;
            moneyCost = iapItem.metadata.localizedPriceString;
        }
        diamondCost = 0;
        goldCost = 0;
    }

    /// <summary>
    /// Single-product overload. It leaves category and oldMoneyCost as they were, and with a null
    /// product it falls back in the same way as the two-product version.
    /// </summary>
    internal void ApplyIAPData(Product iapItem)
    {
        if (iapItem == null)
        {
            description = TSLocalization.Instance.GetTranslation("common_buy_btn", false);
            moneyCost = TSLocalization.Instance.GetTranslation("common_buy_btn", false);
            oldMoneyCost = null;
            iap = null;
            return;
        }

        description = iapItem.metadata.localizedDescription;
        moneyCost = iapItem.metadata.localizedPriceString;
        diamondCost = 0;
        goldCost = 0;
        iap = iapItem.definition.id;
    }
}

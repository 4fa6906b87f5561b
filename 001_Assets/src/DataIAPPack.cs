/*
 * Builds one in-app purchase pack entry from a raw data-sheet row by copying each column into a
 * field. The constructor is the only logic, and it maps a few columns to fields with different
 * names: the title localization key, the discount text and the free-award exclusion flag. Fields
 * typed with the anti-cheat library's obscured types keep their values masked in memory. They
 * convert implicitly from the plain raw values, so each assignment is a direct copy.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataIAPPack
{
    public ObscuredInt id;
    public string category;
    public string titleKey;
    public ObscuredString iap;
    public ObscuredString iapOldPrice;
    public ObscuredString packRewardKey;
    public ObscuredBool display;
    public string discountText;
    public ObscuredBool excludeFreeAward;
    public bool shouldShowBanner;
    public int bannerAmountValue;
    public ObscuredString limitedOfferKey;
    public ObscuredString limitedOfferIap;
    public bool disableIfTimeIsOver;
    public bool highlightCell;
    public string genderSpecific; // values "male", "female" and ""
    public string flavorTextKey;
    public string ribbonTextKey;
    public string packPreviewLevels; // this is a "1, 2, 3" style list of levels that the pack should be previewed in 

    public DataIAPPack(RawDataSheet.RawDataIAPPack data)
    {
        id = data.id;
        category = data.category;
        // The row's title localization key is stored under the shorter name titleKey.
        titleKey = data.titleLocalizationKey;
        iap = data.iap;
        iapOldPrice = data.iapOldPrice;
        packRewardKey = data.packRewardKey;
        display = data.display;
        // The raw column is named discount but is kept as display text, not parsed as a number.
        discountText = data.discount;
        // The raw column excludeFreeAwardCheck becomes excludeFreeAward.
        excludeFreeAward = data.excludeFreeAwardCheck;
        shouldShowBanner = data.shouldShowBanner;
        bannerAmountValue = data.bannerAmountValue;
        limitedOfferKey = data.limitedOfferKey;
        limitedOfferIap = data.limitedOfferIap;
        disableIfTimeIsOver = data.disableIfTimeIsOver;
        highlightCell = data.highlightCell;
        genderSpecific = data.genderSpecific;
        flavorTextKey = data.flavorTextKey;
        ribbonTextKey = data.ribbonTextKey;
        packPreviewLevels = data.packPreviewLevels;
    }

}

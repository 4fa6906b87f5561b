/*
 * Copies one powerup definition from a raw data-sheet row, keeping the identifier and diamond
 * price in anti-cheat obscured types.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataPowerup {
    public const int C_TotalStatCount = 20;

    public ObscuredString identifier;
    public string type;
    public string nameTranslationKey;
    public ObscuredInt diamondCost;
    public bool isConsumable;
    public int amount;
    public string saleBanner;
    public DataPowerup(RawDataSheet.RawDataPowerup data) {
        identifier = data.identifier;
        type = data.type;
        nameTranslationKey = data.nameTranslationKey;
        diamondCost = data.diamondCost;
        isConsumable = data.isConsumable;
        amount = data.amount;
        saleBanner = data.saleBanner;
    }
}

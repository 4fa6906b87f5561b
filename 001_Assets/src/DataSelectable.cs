/*
 * Shared fields for items the player can select and buy, such as rides, which fill them from their
 * own raw rows. Its virtual text and image methods return null here, so callers holding a plain
 * DataSelectable must handle null. The int constructor sets only a "pack"-prefixed identifier and
 * the cell index.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataSelectable {
    public ObscuredInt id;
    public ObscuredString identifier;
    public ObscuredInt group;
    public string name;
	public ObscuredInt startingStatOne;
    public ObscuredInt startingStatTwo;
    public ObscuredInt startingStatThree;
    public ObscuredInt diamondCost;
	public ObscuredInt goldCost;
	public ObscuredInt goldUnlockLevel;
    public ObscuredBool available;
    public ObscuredBool playableInWeb;
    public ObscuredBool isOnSale;
    public ObscuredBool unlockableByVideo;
    public ObscuredString iap;
    public ObscuredInt cellPackIndex;

    public DataSelectable() { }
	
	/// <summary>
	/// For example, index 2 gives identifier "pack2". The costs, stats and flags stay at their
	/// defaults.
	/// </summary>
	public DataSelectable(int cellPackIndex) {
		identifier = "pack" + cellPackIndex;
        this.cellPackIndex = cellPackIndex;
	}
	
	public virtual string GetTranslationKey() {
        return null;
    }

    public virtual string GetLargeImagePath() {
        return null;
    }

    public virtual string GetSmallImagePath() {
        return null;
    }
}

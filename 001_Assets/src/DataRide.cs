/*
 * Builds a selectable ride from a raw sheet row and supplies its translation key and image paths
 * from its id and identifier. Acceleration, speed and strength map to starting stats one, two and
 * three. A second constructor builds an entry for a pack cell instead of a real ride.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public sealed class DataRide : DataSelectable {
    public DataRide(RawDataSheet.RawDataRide data) {
        id = data.id;
		identifier = data.identifier;
        group = data.group;
        name = data.rideName;
        startingStatOne = data.startingAcceleration;
        startingStatTwo = data.startingSpeed;
        startingStatThree = data.startingStrength;
        diamondCost = data.diamondCost;
		goldCost = data.goldCost;
		goldUnlockLevel = data.goldUnlockLevel;
        available = data.available;
        playableInWeb = data.playableInWeb;
        isOnSale = data.isOnSale;
        unlockableByVideo = data.unlockableByVideo;
        iap = data.iap;
        // A pack id of 0 is stored as -1, so any non-negative cellPackIndex means the ride belongs
        // to that pack.
        if (data.packId == 0) {
            cellPackIndex = -1;
        } else {
            cellPackIndex = data.packId;
        }
    }
	
	/// <summary>
	/// Only the identifier and index are set. For example, index 3 gives identifier "pack3", and
	/// every other field keeps its default.
	/// </summary>
	public DataRide(int cellPackIndex) {
		identifier = "pack" + cellPackIndex;
        this.cellPackIndex = cellPackIndex;
	}

    public override string GetTranslationKey() {
        // Uses the numeric id, not the identifier. For example, id 4 gives
        // "menu_rideselect_item_4_txt".
        return string.Format("menu_rideselect_item_{0}_txt", id);
    }

    public override string GetLargeImagePath() {
        // The image name is the ride's identifier inside the Large or Small rides folder.
        return "GUI/Rides/Large/" + identifier;
    }

    public override string GetSmallImagePath() {
        return "GUI/Rides/Small/" + identifier;
    }
}

using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class PlayerChestDataModel
{
    /// <summary>
    /// This enum corresponds to the text of the open/unlock/timer button in a chest slot
    /// </summary>
    public enum SlotState
    {
        Empty = 0,
        TapToUnlock = 1,
        Timer = 2,
        Openable = 3
    }

    /// <summary>
    /// Class used to serialize data for a chest slot
    /// </summary>
    [Serializable]
    public class PlayerChestSlotDataRaw
    {
        public ObscuredInt chestType = default(ObscuredInt);
        public ObscuredInt slotState = default(ObscuredInt);
    }

    /// <summary>
    /// Struct used to pass chest slot data to wrapper methods
    /// </summary>
    public struct PlayerChestSlotData
    {
        public ChestType chestType;
        public SlotState slotState;

        public PlayerChestSlotData(PlayerChestSlotDataRaw raw)
        {
            this.chestType = (ChestType)(int)raw.chestType;
            this.slotState = (SlotState)(int)raw.slotState;
        }

        public PlayerChestSlotData(ChestType type, SlotState state)
        {
            this.chestType = type;
            this.slotState = state;
        }
    }

    /// <summary>
    /// Class used to serialize data for a chest awarded data
    /// </summary>
    [Serializable]
    public class PlayerChestAwardedData
    {
        public ObscuredInt levelIndex = default(ObscuredInt);
        public ObscuredInt chestType = default(ObscuredInt);

        public PlayerChestAwardedData()
        {

        }

        public PlayerChestAwardedData(ObscuredInt levelIndex, ChestType chestType)
        {
            this.levelIndex = levelIndex;
            this.chestType = (ObscuredInt)(int)chestType;
        }
    }

    //============================================
    // Fields that should be saved
    //============================================
    /// <summary>
    /// Cached data of awarded chests
    /// </summary>
    public List<PlayerChestAwardedData> awardedChests = new List<PlayerChestAwardedData>();

    /// <summary>
    /// Number of races the player has completed
    /// </summary>
    public ObscuredInt racesCount = default(ObscuredInt); 
    /// <summary>
    /// Number of gold chests the player has opened
    /// </summary>
    public ObscuredInt goldchestsOpened = default(ObscuredInt); 

    public PlayerChestSlotDataRaw slot0 = new PlayerChestSlotDataRaw();
    public PlayerChestSlotDataRaw slot1 = new PlayerChestSlotDataRaw();
    public PlayerChestSlotDataRaw slot2 = new PlayerChestSlotDataRaw();

    //============================================
    // Constructors
    //============================================
    public PlayerChestDataModel()
    {

    }    
    public PlayerChestDataModel(List<PlayerChestAwardedData> awardedChests)
    {
        this.awardedChests = awardedChests;
    }

    //============================================
    // Properties
    //============================================
    PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    //============================================
    // Public methods
    //============================================
    /// <summary>
    /// Try to give chest to player for a completed stage
    /// </summary>
    public bool TryGetWinningChest(ObscuredInt levelIndex, int starCount, out ChestType returnChestType)
    {
        if (starCount == 0)
        {
            //No chest for zero stars. That should not happen
            returnChestType = ChestType.Unknown;
            return false;
        }

        ChestType chestTypeAwarded = ChestType.Unknown;
        if (starCount == 1)
        {
            chestTypeAwarded = ChestType.Bronze;
        }
        else if (starCount == 2)
        {
            chestTypeAwarded = ChestType.Silver;
        }
		else if (starCount == 3)
		{
			chestTypeAwarded = ChestType.Gold;
		}

        //Find existing chest data
        PlayerChestAwardedData chestData = null;
        bool shouldGiveChest = true;
        for(int i = 0; i<awardedChests.Count; i++)
        {
            if(awardedChests[i].levelIndex == levelIndex)
            {
                chestData = awardedChests[i];
                int data = awardedChests[i].chestType;
                ChestType chest = (ChestType)data;
                
                if(chest == ChestType.Gold)
                {
                    //Best chest already won. Never overwrite gold chest
                    shouldGiveChest = false;
                }
                if (chest >= chestTypeAwarded)
                {
                    //Already won at least as good a chest
                    shouldGiveChest = false;
                }

                break;
            }
        }

        if(!shouldGiveChest)
        {
            //Some reason we should not give chest
            returnChestType = ChestType.Unknown;
            return false;
        }
        //Now we know that we should give chest
        returnChestType = chestTypeAwarded;

        if (chestData == null)
        {
            bool sucess = TryGiveChest(returnChestType);
            if (sucess)
            {
                // Only a new level - create new entry
                chestData = new PlayerChestAwardedData(levelIndex, chestTypeAwarded);
                awardedChests.Add(chestData);
            }
            return sucess;
        }
        else
        {
            bool sucess = TryGiveChest(returnChestType);
            if(sucess)
            {
                // Overwrite level with better chest
                chestData.chestType = (ObscuredInt)(int)returnChestType;
            }
            return sucess;
        }
    }

    private bool TryGiveChest(ChestType chestType)
    {
        PlayerChestSlotData slot0 = Slot0;
        if (slot0.slotState == SlotState.Empty)
        {
            SetSlot(0, chestType, SlotState.TapToUnlock);
            return true;
        }

        PlayerChestSlotData slot1 = Slot1;
        if (slot1.slotState == SlotState.Empty)
        {
            SetSlot(1, chestType, SlotState.TapToUnlock);
            return true;
        }

        PlayerChestSlotData slot2 = Slot2;
        if (slot2.slotState == SlotState.Empty)
        {
            SetSlot(2, chestType, SlotState.TapToUnlock);
            return true;
        }

        //No free slot
        return false;

    }

    /// <summary>
    /// Get / Set slot 0 data, converting data to and from serializable version
    /// </summary>
    public PlayerChestSlotData Slot0
    {
        get
        {
            PlayerChestSlotData convertedData = new PlayerChestSlotData(slot0);
            return convertedData;
        }
        set
        {
            slot0.chestType = (ObscuredInt)(int)value.chestType;
            slot0.slotState = (ObscuredInt)(int)value.slotState;
        }
    }

    public PlayerChestSlotData Slot1
    {
        get
        {
            PlayerChestSlotData convertedData = new PlayerChestSlotData(slot1);
            return convertedData;
        }
        set
        {
            slot1.chestType = (ObscuredInt)(int)value.chestType;
            slot1.slotState = (ObscuredInt)(int)value.slotState;
        }
    }

    public PlayerChestSlotData Slot2
    {
        get
        {
            PlayerChestSlotData convertedData = new PlayerChestSlotData(slot2);
            return convertedData;
        }
        set
        {
            slot2.chestType = (ObscuredInt)(int)value.chestType;
            slot2.slotState = (ObscuredInt)(int)value.slotState;
        }
    }

    /// <summary>
    /// Counts the number of chests that the player has recieved for a particular ChesType
    /// </summary>
    public int GetTotalChestsRecievedByType(ChestType type)
    {
        int count = 0;
        for (int i = 0; i < awardedChests.Count; i++)
        {
            PlayerChestAwardedData chestData = awardedChests[i];
            if (chestData == null)
            {
                continue;
            }
            if ((ChestType)(int)chestData.chestType == type)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Increment the gold chests opened counter
    /// </summary>
    public void IncrementGoldChestsOpened()
    {
        goldchestsOpened++;
    }

    /// <summary>
    /// Returns the number of gold chests the player has opened
    /// </summary>
    public int GetNumberOfGoldChestsOpened()
    {
        return goldchestsOpened;
    }

    /// <summary>
    /// Increment the number of races completed by the player
    /// </summary>
    public void IncrementRaceCount()
    {
        racesCount++;
    }

    /// <summary>
    /// Resets the number of completed races counter after a player unlocks a chest
    /// </summary>
    public void ResetRaceCount()
    {
        racesCount = 0;
    }

    public static PlayerChestDataModel Merge(PlayerChestDataModel primary, PlayerChestDataModel secondary)
    {
        // Take the primary (local device) state
        PlayerChestDataModel result = new PlayerChestDataModel(primary.awardedChests);
        result.racesCount = primary.racesCount;
        result.goldchestsOpened = primary.goldchestsOpened;
        result.slot0 = primary.slot0;
        result.slot1 = primary.slot1;
        result.slot2 = primary.slot2;
        return result;
    }

    /// <summary>
    /// Checks if timer can be started for a free chest
    /// </summary>
    public bool CanStartSlotTimer()
    {
        PlayerChestSlotData slot0 = Slot0;
        if(slot0.slotState != SlotState.Timer &&
            Slot1.slotState != SlotState.Timer &&
            Slot2.slotState != SlotState.Timer)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Simple accessor method based on slot number
    /// </summary>
    public PlayerChestSlotData GetSlot(int slotIndex)
    {
        if (slotIndex == 0)
        {
            return Slot0;
        }
        else if (slotIndex == 1)
        {
            return Slot1;
        }
        else if (slotIndex == 2)
        {
            return Slot2;
        }
        return new PlayerChestSlotData();
    }

    /// <summary>
    /// Simpel mutator method based on slot number and data
    /// </summary>
    public void SetSlot(int slotIndex, ChestType type, SlotState state)
    {
        if (slotIndex == 0)
        {
            Slot0 = new PlayerChestSlotData(type, state);
        }
        if (slotIndex == 1)
        {
            Slot1 = new PlayerChestSlotData(type, state);
        }
        if (slotIndex == 2)
        {
            Slot2 = new PlayerChestSlotData(type, state);
        }
    }

    /// <summary>
    /// Simeple mutator method based on slotnumber and slot state
    /// </summary>
    public void SetSlot(int slotIndex, SlotState state)
    {
        if (slotIndex == 0)
        {
            Slot0 = new PlayerChestSlotData(Slot0.chestType, state);
        }
        if (slotIndex == 1)
        {
            Slot1 = new PlayerChestSlotData(Slot1.chestType, state);
        }
        if (slotIndex == 2)
        {
            Slot2 = new PlayerChestSlotData(Slot2.chestType, state);
        }
    }
}

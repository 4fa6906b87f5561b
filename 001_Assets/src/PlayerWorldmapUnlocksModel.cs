/*
 * Stores world map state for each level: whether it is unlocked and whether its level gate was
 * shown. Entries are created on demand by the setters and by DidShowLevelBlockForLevel, so a query
 * can grow the list. Merge joins copies by level number.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerWorldmapUnlocksModel
{
    public List<PlayerWorldmapUnlock> data = new List<PlayerWorldmapUnlock>();

    public PlayerWorldmapUnlocksModel()
    {

    }

    public PlayerWorldmapUnlocksModel(List<PlayerWorldmapUnlock> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Returns the first entry with the level number, or null.
    /// </summary>
    public PlayerWorldmapUnlock GetById(int identifier)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].levelIdentifier == identifier)
            {
                return data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true on success, false if nothing is unlocked
    /// </summary>
    public bool GetIsUnlocked(int identifier)
    {
        PlayerWorldmapUnlock unlock = GetById(identifier);
        if (unlock == null)
        {
            return false;
        }
        return unlock.isUnlocked;
    }

    /// <summary>
    /// Returns true on success, false if nothing is unlocked
    /// </summary>
    public bool SetIsUnlocked(int identifier, bool isUnlocked)
    {
        // Returns the stored flag only when an entry already existed; adding a new entry returns
        // false even when isUnlocked is true.
        PlayerWorldmapUnlock unlock = GetById(identifier);
        if (unlock != null)
        {
            unlock.isUnlocked = isUnlocked;
        }
        else
        {
            data.Add(new PlayerWorldmapUnlock(identifier, isUnlocked, false));
        }
        return unlock != null && unlock.isUnlocked;
    }

    /// <summary>
    /// A level with no entry is added with the given unlock flag and the gate not shown, and false
    /// is returned, so asking also registers the level.
    /// </summary>
    public bool DidShowLevelBlockForLevel(int identifier, bool isUnlocked)
    {
        PlayerWorldmapUnlock unlock = GetById(identifier);
        if (unlock == null)
        {
            data.Add(new PlayerWorldmapUnlock(identifier, isUnlocked, false));
            return false;
        }
        return unlock.isLevelGateShown;
    }

    public void SetShowLevelBlockForLevel(int identifier)
    {
        PlayerWorldmapUnlock unlock = GetById(identifier);
        if (unlock == null)
        {
            // A new entry made here starts locked, with the gate marked as shown.
            data.Add(new PlayerWorldmapUnlock(identifier, false, true));
            return;
        }
        unlock.isLevelGateShown = true;
    }

    /// <summary>
    /// A level is unlocked if either copy says so. When both copies have a level, primary's
    /// gate-shown flag stays, and levels only secondary has are appended to primary's own list.
    /// </summary>
    public static PlayerWorldmapUnlocksModel Merge(PlayerWorldmapUnlocksModel primary, PlayerWorldmapUnlocksModel secondary)
    {
        PlayerWorldmapUnlocksModel output = new PlayerWorldmapUnlocksModel(primary.data);

        for (int i = 0; i < secondary.data.Count; i++)
        {
            int j = 0;
            for (; j < output.data.Count; j++)
            {
                if (output.data[j].levelIdentifier == secondary.data[i].levelIdentifier)
                {
                    break;
                }
            }
            if (j < output.data.Count)
            {
                PlayerWorldmapUnlock dataPrimary = output.data[j];
                PlayerWorldmapUnlock dataSecondary = secondary.data[i];
                dataPrimary.isUnlocked = dataPrimary.isUnlocked || dataSecondary.isUnlocked;
            }
            else
            {
                output.data.Add(secondary.data[i]);
            }
        }
        return output;
    }
}

/*
 * Remembers the chosen skin for each group plus one main selected skin, all as group and
 * identifier pairs. SaveSkinSelection keeps at most one entry per group by overwriting, SelectSkin
 * replaces the main choice, and Merge favours the primary copy.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerSkinSelectionModel
{
    /// <summary>
    /// Starts as group -1 with a null identifier until SelectSkin is called.
    /// </summary>
    public PlayerSkinSelection mainSelectedSkin = new PlayerSkinSelection(-1, null);
    public List<PlayerSkinSelection> skinSelection = new List<PlayerSkinSelection>();

    public PlayerSkinSelectionModel()
    {

    }

    public PlayerSkinSelection First
    {
        get
        {
            if (skinSelection == null || skinSelection.Count == 0)
            {
                return null;
            }
            return skinSelection[0];
        }
    }

    /// <summary>
    /// Null when no selection is saved for the group.
    /// </summary>
    public string GetSelectedIdentifier(int group)
    {
        for (int i = 0; i < skinSelection.Count; i++)
        {
            if (skinSelection[i].group == group)
            {
                return skinSelection[i].identifier;
            }
        }
        return null;
    }

    public void SelectSkin(int group, string identifier)
    {
        mainSelectedSkin = new PlayerSkinSelection(group, identifier);
    }

    public void SaveSkinSelection(int group, string identifier)
    {
        for (int i = 0; i < skinSelection.Count; i++)
        {
            if (skinSelection[i].group == group)
            {
                skinSelection[i].identifier = identifier;
                return;
            }
        }

        skinSelection.Add(new PlayerSkinSelection(group, identifier));
    }

    /// <summary>
    /// Primary's main skin and per-group choices win; secondary only fills groups that primary
    /// lacks. The list is copied, but its entries are shared with primary.
    /// </summary>
    public static PlayerSkinSelectionModel Merge(PlayerSkinSelectionModel primary, PlayerSkinSelectionModel secondary)
    {
        PlayerSkinSelectionModel output = new PlayerSkinSelectionModel();
        output.mainSelectedSkin = primary.mainSelectedSkin;
        output.skinSelection = new List<PlayerSkinSelection>(primary.skinSelection);

        for (int i = 0; i < secondary.skinSelection.Count; i++)
        {
            int j = 0;
            for (; j < output.skinSelection.Count; j++)
            {
                if (output.skinSelection[j].group == secondary.skinSelection[i].group)
                {
                    break;
                }
            }
            if (j == output.skinSelection.Count)
            {
                output.skinSelection.Add(secondary.skinSelection[i]);
            }
        }

        return output;
    }
}

/*
 * Holds parsed achievement rows and finds them by id. The constructor that takes a list keeps the
 * caller's list rather than copying it.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class DataAchievementModel
{
    public List<DataAchievement> data = new List<DataAchievement>();

    public DataAchievementModel()
    {
    }

    public DataAchievementModel(List<DataAchievement> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Scans the list in order and returns the first row whose id matches, or null if none does.
    /// </summary>
    public DataAchievement GetById(int identifier)
    {
        for (int i = 0; i < data.Count; i++) {
            if (data[i].id == identifier) {
                return data[i];
            }
        }

        return null;
    }
    
    public ObscuredString GetSocialIdentifierById(int identifier)
    {
        var data = GetById(identifier);

        return data.googlePlayIdentifier;
    }
}

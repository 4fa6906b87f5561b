#region Using Declarations

using System;
using UnityEngine;

#endregion

public class NotificationRewardDataLoader {
    #region Private Const Fields

    private const string folderPath = "NotificationData/";
    public const string filePath = "NotificationData.json";

    #endregion

    #region Public Static Methods

    /// <summary>
    /// Loads the data from the json file. If anything goes wrong in the load procces a exception is thrown.
    /// </summary>
    /// <exception cref="System.Exception">Throws exception of different types while attempting to load</exception>
    /// <returns>The NotificationRewardDateData contained in the json file.</returns>
    public static NotificationRewardDateData LoadData() {
        try {
            string jsonData = IOUtil.LoadText(filePath, folderPath);
            NotificationRewardDateData dateData = JsonUtility.FromJson<NotificationRewardDateData>(jsonData);

            if (dateData == null) {
                throw new Exception("The NotificationRewardData was null in the load procces");
            }

            if (GameController.debugMessagesActive) {
                Debug.LogFormat("Loaded json {0}", jsonData);
            }

            return dateData;
        } catch (Exception e) {
            throw e;
        }
    }

    /// <summary>
    /// Saves the passed NotificationRewardDateData to a json file. If anything goes wrong in the load procces a exception is thrown.
    /// </summary>
    /// <exception cref="System.Exception">Throws exception of different types while attempting to save</exception>
    /// <param name="data">The data to save to file.</param>
    public static void SaveData(NotificationRewardDateData data) {
        try {
            if (data == null) {
                throw new Exception("The NotificationRewardData was null in the save procces.");
            }

            string jsonString = JsonUtility.ToJson(data);

            if (GameController.debugMessagesActive) {
                Debug.LogFormat("Saving json {0}", jsonString);
            }

            if (!IOUtil.SaveText(jsonString, filePath, folderPath, false)) {
                throw new Exception("The NotificationRewardData could not be saved.");
            }
        } catch (Exception e) {
            throw e;
        }
    }

    /// <summary>
    /// Checks if the notification date data file has been created
    /// </summary>
    /// <returns>True if the date data file exists. Otherwise False</returns>
    public static bool NotificationRewardDateDataExists() {
        return IOUtil.FileExists(filePath, folderPath);
    }

    #endregion
}

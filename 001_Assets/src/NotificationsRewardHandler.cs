/*
 * Grants a free ride to players who come back after a set delay, and schedules local notifications
 * to draw them back while the app is out of focus. Start waits for its dependencies and the
 * finished tutorial, loads or creates the saved date record, then checks for a due reward and
 * clears pending notifications. Losing focus picks the next free ride, stores it with a trigger
 * time and schedules seven notifications. Regaining focus grants that ride if its trigger time has
 * been reached, then cancels the notifications. Dates are kept in DateTime and TimeSpan fields and
 * copied into the record as ticks whenever it is saved.
 */
#region Using Declarations

using System;
using System.Collections;
using UnityEngine;

#endregion

/// <summary>
///  Class <see cref="NotificationsRewardHandler"/> handles receiving a free ride when the player has been away or does not open the app for a certain length of time. The class schedules different push notifications to catch the players interest to open the app and collect the reward.
/// </summary>
public class NotificationsRewardHandler : Singleton<NotificationsRewardHandler> {
    #region Private Fields

    /// <summary>
    /// Saved record, null until LoadDateData runs; after that it is always set, because
    /// SaveDateData creates one when missing. The ride identifier is held only here, while the
    /// dates live in the fields below.
    /// </summary>
    private NotificationRewardDateData dateData;

    private DateTime firstStartupDate = new DateTime();
    private DateTime notificationTriggerDate = new DateTime();
    private TimeSpan triggerDeltaDate = new TimeSpan();

    /// <summary>
    /// True when the tutorial had not been played as Start began, marking a new install whose first
    /// startup date is not moved back.
    /// </summary>
    private bool firstStartup = false;

    #endregion

    #region Private Const Fields

    /// <summary>
    /// Identifiers of the scheduled notifications, used to cancel them or to replace them when they
    /// are scheduled again.
    /// </summary>
    const int C_NOTIFICATION_ID_ONE_HOUR = 4;
    const int C_NOTIFICATION_ID_ONE_DAY = 5;
    const int C_NOTIFICATION_ID_DAY_TWO = 6;
    const int C_NOTIFICATION_ID_DAY_THREE = 7;
    const int C_NOTIFICATION_ID_DAY_FOUR = 8;
    const int C_NOTIFICATION_ID_DAY_FIVE = 9;
    const int C_NOTIFICATION_ID_DAY_SIX = 10;
    const int C_NOTIFICATION_ID_DAY_SEVEN = 11;
    /// <summary>
    /// Tolerance in seconds: a reward counts as due up to this long before its trigger date.
    /// </summary>
    const int deltaTimeCheckInSeconds = 20;

    #endregion

    #region Public Methods

    public IEnumerator Start() {
        // Polls once per frame until every dependency is present.
        while (    DataSheet == null
                || PlayerData == null
                || LocalNotifications == null
                || Localization == null) {
            yield return null;
        }
        if (!PlayerData.didPlayTutorial) {
            firstStartup = true;
        }


        while (!PlayerData.didPlayTutorial) {
            yield return null;
        }

        // Loading only after the tutorial means focus changes before this point are ignored, since
        // dateData is still null.
        LoadDateData();
        // Waits until the launch scene is no longer loaded before touching the reward manager.
        while (TSSceneManager.HasSceneLoaded("LaunchScene")) {
            yield return null;
        }
        while (RewardManager == null) {
            yield return null;
        }
        // The reward check must come first, because the following call clears the trigger date and
        // ride identifier that it reads.
        CheckNeedToRewardGift();
        CancelPushNotificationsAndResetTriggerDate();
    }

    void OnApplicationFocus(bool hasFocus) {

        if (!DateDataAvailable) {
            return;
        }

        if (hasFocus) {
            // Multicast delegate: the two methods run in the order added, so the reward is checked
            // before the state is cleared.
            Action callback = CheckNeedToRewardGift;
            callback += CancelPushNotificationsAndResetTriggerDate;
            StartCoroutine(WaitForRewardManagerIsNotNullCoroutine(callback));
        } else {
            // On losing focus, schedule the notifications and store the trigger date for the
            // player's return.
            StartCoroutine(WaitForRewardManagerIsNotNullCoroutine(SetupPushNotificationsAndTriggerDate));
        }
    }




    #endregion

    #region Private Methods

    private void LoadDateData() {

        if (GameController.debugMessagesActive) {
            Debug.LogFormat("Notification reward date data exists ? {0}", NotificationRewardDataLoader.NotificationRewardDateDataExists());
        }

        if (NotificationRewardDataLoader.NotificationRewardDateDataExists()) {
            try {
                dateData = NotificationRewardDataLoader.LoadData();

                if (GameController.debugMessagesActive) {
                    Debug.LogFormat("firstStartupDate ? {0}", dateData.firstStartupDate);
                    Debug.LogFormat("notificationTriggerDate ? {0}", dateData.notificationTriggerDate);
                    Debug.LogFormat("triggerDeltaDate ? {0}", dateData.triggerDeltaDate);
                }

                firstStartupDate = new DateTime(dateData.firstStartupDate);
                notificationTriggerDate = new DateTime(dateData.notificationTriggerDate);
                triggerDeltaDate = new TimeSpan(dateData.triggerDeltaDate);
            } catch (Exception e) {
                Debug.LogException(e);
                dateData = null;
                // A record that fails to load is replaced: new installs start now, while existing
                // players are set five days back.
                firstStartupDate = firstStartup ? DateTime.Now : DateTime.Now.AddDays(-5);
                notificationTriggerDate = new DateTime();
                triggerDeltaDate = new TimeSpan(1, 0, 0, 0);
                SaveDateData();
            }
        } else {

            if (GameController.debugMessagesActive) {
                Debug.Log("Resetting notification day!");
            }

            firstStartupDate = DateTime.Now;
            if (!firstStartup) { // If there is no file, but it is a new player (new install), don't set the date back
                firstStartupDate = firstStartupDate.AddDays(-5);
            }


            notificationTriggerDate = new DateTime();
            triggerDeltaDate = new TimeSpan(1, 0, 0, 0);

            SaveDateData();
        }
    }

    /// <summary>
    /// Copies the in-memory dates into the record as ticks and writes it; a failed write is only
    /// logged, and the in-memory state is kept.
    /// </summary>
    private void SaveDateData() {
        if (dateData == null) {
            dateData = new NotificationRewardDateData();
        }

        dateData.firstStartupDate = firstStartupDate.Ticks;
        dateData.notificationTriggerDate = notificationTriggerDate.Ticks;
        dateData.triggerDeltaDate = triggerDeltaDate.Ticks;
        try {
            NotificationRewardDataLoader.SaveData(dateData);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Polls each frame until the reward manager exists, then runs the callback if one was given.
    /// </summary>
    private IEnumerator WaitForRewardManagerIsNotNullCoroutine(Action callback) {
        while (RewardManager == null) {
            yield return null;
        }

        if (callback != null) {
            callback();
        }
    }

    private void CheckNeedToRewardGift() {

        if (!DateDataAvailable) {
            return;
        }

        // A default DateTime (zero ticks) means no reward is pending.
        if (notificationTriggerDate == new DateTime()) {
            if (GameController.debugMessagesActive) {
                Debug.Log("Notificationtrigger date is the same as a newly instantiated object!");
            }
            return;
        }

        // Example: a trigger at 12:00:00 gives a checkTime of 11:59:40, so returning at 11:59:45
        // already grants the ride.
        TimeSpan timeSpan = new TimeSpan(0, 0, deltaTimeCheckInSeconds); // time difference betweeen reward giving and expected reward giving
        DateTime checkTime = notificationTriggerDate.Subtract(timeSpan);

        if (checkTime <= DateTime.Now) {

            if (GameController.debugMessagesActive) {
                Debug.LogFormat("dateData.rewardRideIdentifier = {0}", dateData.rewardRideIdentifier);
            }

            // Without a ride identifier nothing is granted and the trigger date is left as is; the
            // reset that follows in Start and on focus clears it.
            if (string.IsNullOrEmpty(dateData.rewardRideIdentifier)) {
                return;
            }

            RewardManager.RewardPushNotification(dateData.rewardRideIdentifier);

            // Cleared here but not saved; the saved copy is updated by the reset that follows.
            notificationTriggerDate = new DateTime();
        } else {
            if (GameController.debugMessagesActive) {
                Debug.LogFormat("checkTime <= DateTime.Now ( {0} <= {1} ) ", checkTime, DateTime.Now);
            }
        }
    }

    private void CancelPushNotificationsAndResetTriggerDate() {
        notificationTriggerDate = new DateTime();
        if (dateData != null) {
            dateData.rewardRideIdentifier = null;
        }
        SaveDateData();
        CancelScheduledNotifications();
    }

    private void CancelScheduledNotifications() {
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_ONE_HOUR);
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_ONE_DAY);
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_DAY_TWO);
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_DAY_THREE);
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_DAY_FOUR);
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_DAY_FIVE);
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_DAY_SIX);
        LocalNotifications.CancelScheduledNotification(C_NOTIFICATION_ID_DAY_SEVEN);
    }

    private void SetupPushNotificationsAndTriggerDate() {

        if (!DateDataAvailable) {
            return;
        }

        // Without a free ride, nothing is stored or scheduled.
        DataRide freeRide = RewardManager.GetNextAvailableFreeRideReward();

        if (freeRide == null) {
            return;
        }

        dateData.rewardRideIdentifier = freeRide.identifier;
        // Both values are set before saving, so the record holds the ride and its due time.
        notificationTriggerDate = DateTime.Now + triggerDeltaDate;

        string notificationText = Localization.GetTranslation("notification_message", false);
        string notificationTitle = Localization.GetTranslation("free_ride_title_txt", false);

        SaveDateData();
        // Cancelling first replaces any notifications left over from an earlier loss of focus.
        CancelScheduledNotifications();
        // Only the first delay follows triggerDeltaDate; the others are fixed at two to seven
        // days, for example 7 days gives 604800 seconds.
        LocalNotifications.ScheduleNotification(C_NOTIFICATION_ID_ONE_DAY, notificationTitle, notificationText, (int)triggerDeltaDate.TotalSeconds);
        LocalNotifications.ScheduleNotification(C_NOTIFICATION_ID_DAY_TWO, notificationTitle, notificationText, (int)new TimeSpan(2, 0, 0, 0).TotalSeconds);
        LocalNotifications.ScheduleNotification(C_NOTIFICATION_ID_DAY_THREE, notificationTitle, notificationText, (int)new TimeSpan(3, 0, 0, 0).TotalSeconds);
        LocalNotifications.ScheduleNotification(C_NOTIFICATION_ID_DAY_FOUR, notificationTitle, notificationText, (int)new TimeSpan(4, 0, 0, 0).TotalSeconds);
        LocalNotifications.ScheduleNotification(C_NOTIFICATION_ID_DAY_FIVE, notificationTitle, notificationText, (int)new TimeSpan(5, 0, 0, 0).TotalSeconds);
        LocalNotifications.ScheduleNotification(C_NOTIFICATION_ID_DAY_SIX, notificationTitle, notificationText, (int)new TimeSpan(6, 0, 0, 0).TotalSeconds);
        LocalNotifications.ScheduleNotification(C_NOTIFICATION_ID_DAY_SEVEN, notificationTitle, notificationText, (int)new TimeSpan(7, 0, 0, 0).TotalSeconds);
    }

    /// <summary>
    /// Changes the delay used by the next scheduling and saves it at once; for example, 3600
    /// seconds puts the trigger and the first notification one hour after focus is lost.
    /// </summary>
    public void SetDeltaTrigger(int seconds) {
        triggerDeltaDate = new TimeSpan(0, 0, 0, seconds);
        SaveDateData();
    }

    /// <summary>
    /// Not saved here; the new date is written by the next SaveDateData call.
    /// </summary>
    public void ResetFirstStartupDate() {
        firstStartupDate = DateTime.Now;
    }

    #endregion

    #region Private Properties

    bool DateDataAvailable {
        get {
            return dateData != null;
        }
    }

    /// <summary>
    /// True from the third calendar day after first startup onward.
    /// </summary>
    bool Have3DaysPassed {
        get {
            if (!DateDataAvailable) {
                return false;
            }

            return NumberOfDaysSinceFirstStartup() > 2;
        }
    }

    private double NumberOfDaysSinceFirstStartup() {
        // TimeSpan.Days on raw ticks counts whole days since DateTime.MinValue, so the difference
        // counts midnights crossed: a first startup at 23:00 and now at 01:00 the next day gives
        // 1.
        return new TimeSpan(DateTime.Now.Ticks).Days - new TimeSpan(firstStartupDate.Ticks).Days;
    }

    RewardManager RewardManager {
        get {
            return SingleSceneSingleton<RewardManager>.Instance;
        }
    }

    LocalNotifications LocalNotifications {
        get {
            return Singleton<LocalNotifications>.Instance;
        }
    }

    TSLocalization Localization {
        get {
            return Singleton<TSLocalization>.Instance;
        }
    }

    PlayerData PlayerData {
        get {
            return GameController.PlayerData;
        }
    }

    ParsedDataSheet DataSheet {
        get {
            return GameController.DataSheet;
        }
    }

    #endregion
}

/*
 * Serializable holder for the notification reward state: dates and spans kept as tick counts, plus
 * the identifier of the reward ride.
 */
#region Using Declarations

using System;

#endregion

[Serializable]
public class NotificationRewardDateData {
    #region Public Fields

    public long firstStartupDate = default(long);
    public long notificationTriggerDate = default(long);
    public long triggerDeltaDate = default(long);
    public long triggerDeltaDateHour = default(long);
    public string rewardRideIdentifier = null;

    #endregion
}

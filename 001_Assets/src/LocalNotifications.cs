/*
 * Shows, schedules and cancels device notifications through a singleton component that forwards
 * each call to a platform object. Awake always creates the Android implementation, which reaches a
 * Java class through Unity's AndroidJavaClass and AndroidJavaObject bridge. The base platform
 * class has empty methods, and the Android one logs a warning for requests it does not handle.
 */
using UnityEngine;
using UnityEngine.Events;

public class LocalNotifications : Singleton<LocalNotifications>
{
    /// <summary>
    /// Set once in Awake. Until then it is null, and each public method's null check makes calls
    /// made before Awake do nothing instead of throwing.
    /// </summary>
    private LocalNotificationPlatform localNotificationPlatform;

    void Awake()
    {
        localNotificationPlatform = new AndroidLocalNotificationPlatform();
    }

    public void ShowLocalNotification(int notificationId, string title, string message)
    {
        if (localNotificationPlatform != null)
            localNotificationPlatform.ShowLocalNotification(notificationId, title, message);
    }

    public void ScheduleNotification(int notificationId, string title, string message, int waitInSeconds)
    {
        if (localNotificationPlatform != null)
            localNotificationPlatform.ScheduleNotification(notificationId, title, message, waitInSeconds);
    }

    public void CancelScheduledNotification(int notificationId)
    {
        if (localNotificationPlatform != null)
            localNotificationPlatform.CancelScheduledNotification(notificationId);
    }

    public void CancelAllScheduledNotifications()
    {
        if (localNotificationPlatform != null)
            localNotificationPlatform.CancelAllScheduledNotifications();
    }

    public void ClearAllLocalNotifications()
    {
        if (localNotificationPlatform != null)
            localNotificationPlatform.ClearAllLocalNotifications();
    }
}

/// <summary>
/// Base platform whose virtual methods are all empty, so an instance of it silently ignores every
/// request.
/// </summary>
public class LocalNotificationPlatform
{

    public virtual void ShowLocalNotification(int notificationId, string title, string message)
    { }

    public virtual void ScheduleNotification(int notificationId, string title, string message, int waitInSeconds)
    { }

    public virtual void CancelScheduledNotification(int notificationId)
    { }

    public virtual void CancelAllScheduledNotifications()
    { }

    public virtual void ClearAllLocalNotifications()
    { }
}

public sealed class AndroidLocalNotificationPlatform : LocalNotificationPlatform
{
    private AndroidJavaClass localNotificationsClass;
    private AndroidJavaObject localNotificationsInstance;

    private const string iconName = "ic_stat_notify";
    private const string bigIconName = "ic_stat_notify_color";
    private const string backgroundImageName = "custom_notification_bg_1000x100";

    /// <summary>
    /// The values match Android's Notification PRIORITY_* constants, from -2 (min) to 2 (max).
    /// </summary>
    private enum Notification_Priority
    {
        PRIORITY_MAX = 2,
        PRIORITY_HIGH = 1,
        PRIORITY_DEFAULT = 0,
        PRIORITY_LOW = -1,
        PRIORITY_MIN = -2
    }
    
    /// <summary>
    /// Every notification is sent with default priority and with sound on.
    /// </summary>
    const int priority = (int)Notification_Priority.PRIORITY_DEFAULT;
    const bool playSound = true;

    /// <summary>
    /// Calls the static start method on the Java class before reading its static instance field. If
    /// the instance is still null afterwards, each method below logs a warning and returns.
    /// </summary>
    public AndroidLocalNotificationPlatform()
    {
        localNotificationsClass = new AndroidJavaClass("com.solnenix.localnotifications.LocalNotifications");
        localNotificationsClass.CallStatic("start");
        localNotificationsInstance = localNotificationsClass.GetStatic<AndroidJavaObject>("instance");
    }

    public override void ShowLocalNotification(int notificationId, string title, string message)
    {
        if (localNotificationsInstance == null)
        {
            Debug.LogWarning("AndroidLocalNotificationPlatform::ShowLocalNotification: localNotificationsInstance = null");
            return;
        }
        // Arguments are passed by position to the Java method, so their order and types must match
        // its signature: id, title, message, priority, icon, large icon, background image name,
        // sound flag.
        localNotificationsInstance.Call("ShowLocalNotification", notificationId, title, message, priority, 
            iconName, bigIconName, backgroundImageName, playSound);

    }

    public override void ScheduleNotification(int notificationId, string title, string message, int waitInSeconds)
    {
        if (localNotificationsInstance == null)
        {
            Debug.LogWarning("AndroidLocalNotificationPlatform::ScheduleNotification: localNotificationsInstance = null");
            return;
        }
        // Uses the same argument list as showing a notification, with the delay in seconds
        // appended last.
        localNotificationsInstance.Call("ScheduleNotification", notificationId, title, message, priority,
            iconName, bigIconName, backgroundImageName, playSound, waitInSeconds);
    }

    public override void CancelScheduledNotification(int notificationId)
    {
        if (localNotificationsInstance == null)
        {
            Debug.LogWarning("AndroidLocalNotificationPlatform::CancelScheduledNotification: localNotificationsInstance = null");
            return;
        }
        localNotificationsInstance.Call("CancelScheduledNotification", notificationId);
    }

    /// <summary>
    /// The Android implementation only logs a warning here, so no scheduled notifications are
    /// cancelled.
    /// </summary>
    public override void CancelAllScheduledNotifications()
    {
        Debug.LogWarning("AndroidLocalNotificationPlatform::CancelAllScheduledNotifications Not Supported!");
    }

    /// <summary>
    /// This also only logs a warning, so notifications already shown stay in place.
    /// </summary>
    public override void ClearAllLocalNotifications()
    {
        Debug.LogWarning("AndroidLocalNotificationPlatform::ClearAllLocalNotifications Not Supported!");
    }

}

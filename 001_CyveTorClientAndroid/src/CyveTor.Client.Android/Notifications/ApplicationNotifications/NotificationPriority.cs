namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    /// <summary>
    /// Values are implicit, so Lowest is 0 and Highest is 4.
    /// </summary>
    public enum NotificationPriority
    {
        Lowest,
        Low,
        Medium,
        High,
        Highest,
    }
}

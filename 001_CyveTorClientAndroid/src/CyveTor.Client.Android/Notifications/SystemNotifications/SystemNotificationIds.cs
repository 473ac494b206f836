namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public enum SystemNotificationIds
    {
        /// <summary>
        /// Values are explicit and must stay distinct; a reused id replaces the notification.
        /// </summary>
        Timer = 1,
        UsageAccessPermisionRequired = 2,
        LoginRequired = 3,
    }
}

namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public enum NotificationDismissalType
    {
        Swipe,
        Action,
        Timeout,
        Manual,
        Consecutive
    }
}

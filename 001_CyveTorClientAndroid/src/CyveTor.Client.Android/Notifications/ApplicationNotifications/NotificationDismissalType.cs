namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public enum NotificationDismissalType
    {
        Swipe,
        Action,
        Timeout,
        Manual,
        Consecutive,
        On3Seconds,
        OnActivityPause,
        OnClear,
        OnDestroy,
        OnStop,
        OnTap,
        OnUserClick
    }
}

namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public enum NotificationBehaviour
    {
        Default,
        ExpiresAfterPeriod,
        ExpireOnCancel,
        Fixed = Default
    }
}

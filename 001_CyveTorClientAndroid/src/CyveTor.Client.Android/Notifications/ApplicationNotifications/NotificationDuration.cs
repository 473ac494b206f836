namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public enum NotificationDuration
    {
        Short,
        Long,
        Indefinite,
        OnPublishedShort = Short
    }
}

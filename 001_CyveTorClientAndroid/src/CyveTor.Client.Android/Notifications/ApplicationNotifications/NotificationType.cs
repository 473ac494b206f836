namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public enum NotificationType
    {
        Hint,
        Warning,
        Error,
        Informational = Hint
    }
}

namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public enum NotificationTarget
    {
        Toast,
        Snackbar,
        Snack = Snackbar
    }
}

/*
 * Immutable event that carries the id of a notification to clear; the hub creates one for each
 * ClearNotifications call and passes it to its observer.
 */
namespace CyveTor.Client.Android.Notifications.ApplicationNotifications.Events
{
    public class NotificationClearRequestEvent
    {
        private readonly string _notificationId;

        public string NotificationId => _notificationId;

        public NotificationClearRequestEvent(string notificationId)
        {
            _notificationId = notificationId;
        }
    }
}

/*
 * Immutable event that pairs a notification id with the dismissal type that ended it; the hub
 * builds one for each DismissalNotification call. The @ prefix lets the parameter use the reserved
 * word event as its name.
 */
namespace CyveTor.Client.Android.Notifications.ApplicationNotifications.Events
{
    public class NotificationDismissedEvent
    {
        private readonly string _notificationId;
        private readonly NotificationDismissalType _event;

        public string NotificationId => _notificationId;

        public NotificationDismissalType Event => _event;

        public NotificationDismissedEvent(string notificationId, NotificationDismissalType @event)
        {
            _notificationId = notificationId;
            _event = @event;
        }
    }
}

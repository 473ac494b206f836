/*
 * Immutable event that wraps a published notification message; the hub creates one for each
 * PublishNotification call and hands it to the observer for published events.
 */
namespace CyveTor.Client.Android.Notifications.ApplicationNotifications.Events
{
    public class NotificationMessagePublishedEvent
    {
        private readonly NotificationMessage _notification;

        public NotificationMessage Notification => _notification;

        public NotificationMessagePublishedEvent(NotificationMessage notification)
        {
            _notification = notification;
        }
    }
}

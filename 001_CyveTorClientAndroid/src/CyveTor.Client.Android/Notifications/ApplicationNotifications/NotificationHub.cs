/*
 * Turns three notification requests (publish, clear and dismiss) into event objects and pushes
 * each one to its own injected observer. The hub keeps no state of its own. Each call wraps its
 * arguments in a new event and calls OnNext on the matching observer directly, so an exception
 * thrown by that observer reaches the caller of the hub method. The hub never calls OnCompleted or
 * OnError on any observer.
 */
using System;
using CyveTor.Client.Android.Notifications.ApplicationNotifications.Events;

namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public class NotificationHub
    {
        private readonly IObserver<NotificationMessagePublishedEvent> _notificationMessagePublishedEventObserver;
        private readonly IObserver<NotificationClearRequestEvent> _notificationClearRequestEventObserver;
        private readonly IObserver<NotificationDismissedEvent> _notificationDismissedEventObserver;

        /// <summary>
        /// The container supplies the observers; the hub only ever calls OnNext on them.
        /// </summary>
        public NotificationHub(IObserver<NotificationMessagePublishedEvent> notificationMessagePublishedEventObserver, IObserver<NotificationClearRequestEvent> notificationClearRequestEventObserver, IObserver<NotificationDismissedEvent> notificationDismissedEventObserver)
        {
            _notificationMessagePublishedEventObserver = notificationMessagePublishedEventObserver;
            _notificationClearRequestEventObserver = notificationClearRequestEventObserver;
            _notificationDismissedEventObserver = notificationDismissedEventObserver;
        }

        public void PublishNotification(NotificationMessage notification)
        {
            _notificationMessagePublishedEventObserver.OnNext(new NotificationMessagePublishedEvent(notification));
        }

        /// <summary>
        /// The name is plural, but each call sends a request for exactly one id.
        /// </summary>
        public void ClearNotifications(string notificationId)
        {
            _notificationClearRequestEventObserver.OnNext(new NotificationClearRequestEvent(notificationId));
        }

        public void DismissalNotification(string notificationId, NotificationDismissalType @event)
        {
            _notificationDismissedEventObserver.OnNext(new NotificationDismissedEvent(notificationId, @event));
        }
    }
}

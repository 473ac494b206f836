/*
 * Immutable description of an in-app notification, built only through two factory methods that fix
 * its target and fill in the other fields. The private constructor stamps each message with
 * Clock.Now(), so Timestamp records when the factory ran rather than when the message was
 * published. Toasts have no id and no dismissal list. Snacks take the caller's key as their Id
 * and, unless the caller passes a list, get every dismissal type in DismissOnAny.
 */
using System;
using System.Reactive.Linq;
using System.Timers;
using Oblatix.CyveTor.Shared;

namespace CyveTor.Client.Android.Notifications.ApplicationNotifications
{
    public class NotificationMessage
    {
        private readonly string _id;
        private readonly string _text;
        private readonly NotificationTarget _target;
        private readonly NotificationPriority _priority;
        private readonly NotificationBehaviour _behaviour;
        private readonly NotificationType _type;
        private readonly NotificationDuration _duration;
        private readonly DateTimeOffset _timestamp;
        private readonly bool _notifyUi;
        private readonly NotificationMessageAction _messageAction;
        private readonly NotificationDismissalType[] _dismissOn;

        /// <summary>
        /// Every snack created without its own list gets this same array instance, not a copy of
        /// it.
        /// </summary>
        public static readonly NotificationDismissalType[] DismissOnAny = { NotificationDismissalType.On3Seconds, NotificationDismissalType.OnActivityPause, NotificationDismissalType.OnClear, NotificationDismissalType.OnDestroy, NotificationDismissalType.OnStop, NotificationDismissalType.OnTap, NotificationDismissalType.OnUserClick };

        public string Id => _id;

        public string Text => _text;

        public NotificationTarget Target => _target;

        public NotificationPriority Priority => _priority;

        public NotificationBehaviour Behaviour => _behaviour;

        public NotificationType Type => _type;

        public NotificationDuration Duration => _duration;

        public DateTimeOffset Timestamp => _timestamp;

        public NotificationMessageAction MessageAction => _messageAction;

        /// <summary>
        /// Returns the stored array itself, which is null for toasts.
        /// </summary>
        public NotificationDismissalType[] DismissOn => _dismissOn;

        public bool NotifyUi => _notifyUi;

        private NotificationMessage(string id, string text, NotificationTarget target, NotificationPriority priority, NotificationDuration duration, NotificationBehaviour behaviour, NotificationType type, bool notifyUi, NotificationDismissalType[] dismissOn, NotificationMessageAction messageAction = null)
        {
            _id = id;
            _text = text;
            _target = target;
            _priority = priority;
            _behaviour = behaviour;
            _type = type;
            _duration = duration;
            // The timestamp is taken once, here, and never changes afterwards.
            _timestamp = Clock.Now();
            _notifyUi = notifyUi;
            _dismissOn = dismissOn;
             _messageAction = messageAction;
        }

        public static NotificationMessage CreateToast(string text, NotificationPriority priority)
        {
            // A toast gets a null id, a short on-publish duration, Fixed behaviour, the
            // Informational type, NotifyUi set to true and a null DismissOn.
            return new NotificationMessage(null, text, NotificationTarget.Toast, priority, NotificationDuration.OnPublishedShort, NotificationBehaviour.Fixed, NotificationType.Informational, true, null);
        }

        public static NotificationMessage CreateSnack(string key, string text, NotificationPriority priority, NotificationDuration duration, NotificationType type, NotificationDismissalType[] dismissOn = null, NotificationMessageAction messageAction = null)
        {
            // The key becomes the message Id, and a null dismissOn falls back to DismissOnAny. For
            // example, CreateSnack("k", ...) called without a list gets all seven dismissal types.
            return new NotificationMessage(key, text, NotificationTarget.Snack, priority, duration, NotificationBehaviour.Fixed, type, true, dismissOn ?? DismissOnAny, messageAction);
        }
    }
}

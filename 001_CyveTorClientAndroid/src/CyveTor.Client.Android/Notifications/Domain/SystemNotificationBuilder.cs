/*
 * Builds Android notifications with NotificationCompat.Builder: an ongoing timer notification that
 * may carry a stop action, and a warning notification that the user can dismiss. Both methods use
 * the channel-aware builder constructor only when a channel id is given, and fall back to the
 * plain constructor on null. Both turn off sound and vibration. The nested constants supply
 * request codes for the PendingIntents that callers pass in.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Text.Format;
using CyveTor.Client.Android.Storage;
using CyveTor.Client.Common;

namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public static class SystemNotificationBuilder
    {
        /// <summary>
        /// These are request codes for PendingIntents. Giving each one its own value keeps intents
        /// that are otherwise equal from replacing one another in the system.
        /// </summary>
        public static class PendingIntentIds
        {
            public const int LaunchApp = 0;
            public const int StopStopwatch = 1;
            public const int UsageStatsPermission = 2;
            public const int LicensingLogin = 10;
            public const int LicensingNotificationDismiss = 11;
            public const int EnsureAlive = 101;
            public const int ForceRestart = 102;
            public const int PositionDetection = 110;
            public const int ActivityDetection = 111;
        }

        /// <summary>
        /// Creates a notification that the user cannot swipe away while the stopwatch runs. Tapping
        /// it fires contentIntent, and the optional action fires stopStopwatchIntent.
        /// </summary>
        public static Notification CreateTimerNotification(Context context, string title, string message, string subtext, string stopText, int smallIconResource, int stopActionIconResource, PendingIntent contentIntent, PendingIntent stopStopwatchIntent, NotificationPriority priority, string channelId)
        {
            // If channelId is null, the builder has no channel, so the priority value is what
            // ranks the notification.
            NotificationCompat.Builder notificationBuilder = (channelId != null
                    ? new NotificationCompat.Builder(context, channelId)
                    : new NotificationCompat.Builder(context))
                .SetSmallIcon(smallIconResource)
                .SetPriority((int)priority)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSubText(subtext)
                .SetOngoing(true)
                .SetContentIntent(contentIntent)
                .SetSound(null)
                .SetVibrate(null);
            // The stop button is added only when the device SDK level is at least the value that
            // ResourceArrays.GetInt(16) returns. Below that level the notification shows no stop
            // action.
            if ((int)Build.VERSION.SdkInt >= ResourceArrays.GetInt(16))
            {
                notificationBuilder.AddAction(new NotificationCompat.Action(stopActionIconResource, stopText, stopStopwatchIntent));
            }
            return notificationBuilder.Build();
        }

        /// <summary>
        /// Creates a one-off notice. By default it uses the general channel and default priority. A
        /// null deleteIntent means nothing fires when the user dismisses it.
        /// </summary>
        public static Notification CreateWarningNotification(
            Context context,
            string title,
            string message,
            string subtext,
            int smallIcon,
            PendingIntent contentIntent,
            PendingIntent deleteIntent = null,
            NotificationPriority priority = NotificationPriority.Default,
            string channelId = "ChannelId_General")
        {
            // SetAutoCancel removes the notice once its content intent is tapped.
            return (channelId != null
                ? new NotificationCompat.Builder(context, channelId)
                : new NotificationCompat.Builder(context))
            .SetSmallIcon(smallIcon)
            .SetPriority((int)priority)
            .SetContentTitle(title)
            .SetContentText(message)
            .SetSubText(subtext)
            .SetContentIntent(contentIntent)
            .SetAutoCancel(true)
            .SetSound(null)
            .SetVibrate(null)
            .SetDeleteIntent(deleteIntent)
            .Build();
        }
    }
}

/*
 * Shows and removes the Android status-bar notification for the running stopwatch, and posts or
 * cancels other notifications by id. At construction it subscribes to the display updater's
 * events. A hide event cancels the timer notification. Any other event rebuilds it with the
 * current tag title and elapsed text, reusing the same id so the existing notification is
 * replaced. Initialize must run before the first update event, because the icons and pending
 * intents stay at 0 and null until then. On API 26 and later, each post first creates its
 * notification channel.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Oblatix.CyveTor.Client.Resources;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Tags;
using Oblatix.CyveTor.Shared.Tags.Labels;

namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public class SystemNotificationUpdater : IDisposable
    {
        private readonly NotificationManager _notificationManager;
        private int _stopwatchIconResource;
        private int _stopStopwatchIconResource;
        /// <summary>
        /// Public field rather than property; it is set only by Initialize.
        /// </summary>
        public PendingIntent LaunchAppPendingIntent;
        private PendingIntent _stopStopwatchPendingIntent;

        public void Initialize(int stopwatchIconResource, int stopStopwatchIconResource, Intent launchActivityIntent)
        {
            _stopwatchIconResource = stopwatchIconResource;
            _stopStopwatchIconResource = stopStopwatchIconResource;
            // UpdateCurrent keeps an existing matching PendingIntent but replaces its extras with
            // this intent's extras.
            launchActivityIntent.PutExtra("isFromNotification", 0);
            LaunchAppPendingIntent = PendingIntent.GetActivity(Application.Context.ApplicationContext, SystemNotificationBuilder.PendingIntentIds.LaunchApp, launchActivityIntent, PendingIntentFlags.UpdateCurrent);
            // Broadcast fired by the notification's stop action, identified by the
            // StopStopwatchIntent action string.
            _stopStopwatchPendingIntent = PendingIntent.GetBroadcast(Application.Context.ApplicationContext, SystemNotificationBuilder.PendingIntentIds.StopStopwatch, new Intent(Monitors.StopwatchIntentMonitor.StopStopwatchIntent), PendingIntentFlags.UpdateCurrent);
        }
        private readonly IDisposable _disposables;
        
        public SystemNotificationUpdater(StopwatchDisplayUpdater stopwatchDisplayUpdater)
        {
            // Fetched once from the application context and reused for every post and cancel.
            _notificationManager = (NotificationManager) Application.Context.GetSystemService(Context.NotificationService);
            // The subscription lasts until Dispose.
            _disposables = stopwatchDisplayUpdater.ObserveEvents().SafeSubscribe(OnNext);
        }

        public void UpdateTimerSystemNotification(IStopwatchNotificationEvent @event)
        {
            string notificationChannel = null;

            // This line dereferences StopwatchContext, so the event must carry a context. OnNext
            // sends hide events, which may carry none, to the clear path instead.
            var displayName = @event.StopwatchContext.TagCombination;
            // Billable status is read from the full tag combination before the labels are stripped
            // for the title.
            var isBillable = TagLabels.IsBillable(displayName);
            // The title is built from the combination's single tags in one casing, with labels
            // removed, turned into a display name, plus the billable suffix when the tags are
            // billable.
            var notificationTitle = TagUtil.GetDisplayName(TagUtil.GetDisplayKeyWithoutLabels(
                TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(displayName))) + (isBillable ? ClientResourceStrings.NotificationSystemSuffixBillable : string.Empty);

            // Channels exist only from API 26; below that, notificationChannel stays null and is
            // passed on as null.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // The channel id is fixed, so every tick targets the same low-importance channel;
                // creating an existing channel again does not reset its settings.
                notificationChannel = "Manic_Notification";
#pragma warning disable 618
                NotificationChannel channel = new NotificationChannel(notificationChannel, "CyveTor", NotificationImportance.Low);
#pragma warning restore 618
                _notificationManager.CreateNotificationChannel(channel);
            }
            
            // Reusing the Timer id on each tick updates the one notification in place instead of
            // stacking new ones. A null DisplayName is shown as empty text.
            _notificationManager.Notify((int)SystemNotificationIds.Timer, SystemNotificationBuilder.CreateTimerNotification(Application.Context, ClientResourceStrings.NotificationSystemTitle, notificationTitle,
                @event.DisplayName ?? "", ClientResourceStrings.NotificationSystemStopAction, _stopwatchIconResource, _stopStopwatchIconResource, LaunchAppPendingIntent, _stopStopwatchPendingIntent,
                NotificationPriority.Low, notificationChannel));
        }

        public void ClearTimerSystemNotification()
        {
            _notificationManager.Cancel((int)SystemNotificationIds.Timer);
        }

        private void OnNext(IStopwatchNotificationEvent stopwatchEvent)
        {    
            // Only the type is tested: any event that is not a hide event, not just an update
            // event, rebuilds the notification.
            if (stopwatchEvent is HideStopwatchNotificationEvent)
            {
                ClearTimerSystemNotification();
            }
            else
            {
                UpdateTimerSystemNotification(stopwatchEvent);
            }
        }

        /// <summary>
        /// Posts any notification under the given id. On API 26 and later, it first creates a
        /// high-importance channel named after the notification's own ChannelId.
        /// </summary>
        public void ShowNotification(SystemNotificationIds id, Notification notification)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationChannel notificationChannel =
                    new NotificationChannel(notification.ChannelId, "Notification Channel", NotificationImportance.High);
                _notificationManager.CreateNotificationChannel(notificationChannel);
            }
            
            _notificationManager.Notify((int)id, notification);
        }

        public void DismissNotification(SystemNotificationIds id)
        {
            _notificationManager.Cancel((int)id);
        }

        /// <summary>
        /// Ends only the event subscription; notifications already posted stay visible.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}

/*
 * Stopwatch notification event that signals the timer notification should be removed, and records
 * the time it was created. A null context gives a zero duration, so DisplayName is the short
 * localized form of TimeSpan.Zero. Otherwise the duration is the event time minus the context's
 * start time; for example, a start 90 seconds earlier gives a StopwatchDuration of 1.5 minutes.
 */
using System;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Tags.Labels;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Stopwatch;

namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public class HideStopwatchNotificationEvent : IStopwatchNotificationEvent
    {
        public DateTimeOffset EventTime { get; }
        public TimeSpan StopwatchDuration { get; }
        public StopwatchContext StopwatchContext { get; }
        public string Color { get; }
        public string DisplayName { get; }

        public HideStopwatchNotificationEvent(StopwatchContext stopwatchContext, string color)
        {
            EventTime = Clock.Now();
            StopwatchDuration = stopwatchContext == null
                ? TimeSpan.Zero
                : EventTime - stopwatchContext.StartTime;
            StopwatchContext = stopwatchContext;
            Color = color;
            
            DisplayName = StopwatchDuration.ToShortLocalizedString(true);
        }
    }
}

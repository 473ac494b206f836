/*
 * Records a request to show the stopwatch notification. When it is built, it takes the current
 * time from Clock.Now and works out the elapsed time since the stopwatch context's start. It then
 * keeps both values fixed, so DisplayName always formats that snapshot and does not change as time
 * goes on.
 */
using System;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Stopwatch;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Common;

namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public class ShowStopwatchNotificationEvent : IStopwatchNotificationEvent
    {
        private readonly DateTimeOffset eventTime;
        private readonly TimeSpan duration;
        private readonly StopwatchContext stopwatchContext;
        private readonly string color;

        public ShowStopwatchNotificationEvent(StopwatchContext stopwatchContext, string color)
        {
            // eventTime must be set before the next line, because the duration is read through the
            // EventTime property.
            eventTime = Clock.Now.Invoke();
            this.duration = EventTime - stopwatchContext.StartTime;
            this.stopwatchContext = stopwatchContext;
            this.color = color;
        }

        public DateTimeOffset EventTime => eventTime;

        public TimeSpan StopwatchDuration => duration;

        public StopwatchContext StopwatchContext => stopwatchContext;

        public string Color => color;

        /// <summary>
        /// Formats the duration captured at construction, not the live elapsed time.
        /// </summary>
        public string DisplayName => duration.ToShortLocalizedString(true);
    }
}

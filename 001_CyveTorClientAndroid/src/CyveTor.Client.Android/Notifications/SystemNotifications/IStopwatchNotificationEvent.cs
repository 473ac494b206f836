using CyveTor.Client.Android.Stopwatch;
using System;

namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public interface IStopwatchNotificationEvent
    {
        DateTimeOffset EventTime { get; }
        TimeSpan StopwatchDuration { get; }
        StopwatchContext StopwatchContext { get; }
        string Color { get; }
        string DisplayName { get; }
    }
}

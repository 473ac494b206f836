using CyveTor.Client.Android.Stopwatch;

namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public partial class StopwatchDisplayUpdater
    {
        private void StopwatchStateChanged(IStopwatchSubjectEvent stopwatchEvent)
        {
            if (stopwatchEvent.IsActive)
            {
                _eventSubject.OnNext(new ShowStopwatchNotificationEvent(stopwatchEvent.Context, stopwatchEvent.Color));
                _timer.Start();
            }
            else
            {
                _timer.Stop();
                _eventSubject.OnNext(new HideStopwatchNotificationEvent(stopwatchEvent.Context, stopwatchEvent.Color));
            }
        }
    }
}

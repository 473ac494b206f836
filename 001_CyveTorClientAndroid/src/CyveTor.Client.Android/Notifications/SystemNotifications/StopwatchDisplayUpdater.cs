/*
 * Feeds the stopwatch system notification by emitting one event per timer tick onto a subject that
 * ObserveEvents exposes. On each tick of about one second it reads the current stopwatch instance.
 * If there is none, it emits a hide event; otherwise it emits an update event built from the
 * instance's context and color. The constructor also subscribes to the stopwatch controller's
 * change stream. Dispose ends that subscription and disposes the timer but does not complete the
 * subject.
 */
using System;
using System.Reactive.Subjects;
using System.Timers;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Android.Stopwatch;

namespace CyveTor.Client.Android.Notifications.SystemNotifications
{
    public partial class StopwatchDisplayUpdater : IDisposable
    {
        private readonly StopwatchState _stopwatchState;
        private readonly StopwatchController _stopwatchController;
        private readonly Timer _timer;
        private readonly IDisposable _disposables;
        private readonly ISubject<IStopwatchNotificationEvent> _eventSubject = new Subject<IStopwatchNotificationEvent>();

        public IObservable<IStopwatchNotificationEvent> ObserveEvents()
        {
            return _eventSubject;
        }
        
        public StopwatchDisplayUpdater(StopwatchState stopwatchState, StopwatchController stopwatchController)
        {
            _stopwatchState = stopwatchState;
            _stopwatchController = stopwatchController;
            // The interval is in milliseconds, so ticks arrive about once a second. Without a
            // SynchronizingObject, Elapsed is raised on a thread-pool thread.
            _timer = new Timer(1000);
            _timer.Elapsed += TimerUpdated;
            _disposables = _stopwatchController.Observe().SafeSubscribe(StopwatchStateChanged);
        }

        private void TimerUpdated(object sender, ElapsedEventArgs e)
        {
            // The instance is read once into a local, so the null check and the property reads use
            // the same instance even if the state changes during the tick.
            var stopwatchInstance = _stopwatchState.CurrentStopwatchInstance;
           
            if (stopwatchInstance is null)
            {
                _eventSubject.OnNext(new HideStopwatchNotificationEvent(null, null));
            }
            else
            {
                _eventSubject.OnNext(new UpdateStopwatchNotificationEvent(stopwatchInstance.Context, stopwatchInstance.Color));
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
            _timer.Dispose();
        }
    }
}

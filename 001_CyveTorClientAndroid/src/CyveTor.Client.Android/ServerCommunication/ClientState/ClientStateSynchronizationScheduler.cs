/*
 * Requests client-state synchronization from the Android synchronization scheduler on every
 * stopwatch event, and every three minutes while a stopwatch is running. Start subscribes to
 * stopwatch events. A start event restarts a repeating timer and an end event stops it, so ticks
 * occur only between the two. Stop disposes the subscription and halts the timer.
 */
using System;
using System.Timers;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Synchronization;

namespace CyveTor.Client.Android.ServerCommunication.ClientState
{
    public class ClientStateSynchronizationScheduler
    {
        private readonly StopwatchController _stopwatchController;
        private readonly AndroidSynchronizationScheduler _androidSynchronizationScheduler;
        private IDisposable _stopwatchSubscription;
        private readonly Timer _timer;

        public ClientStateSynchronizationScheduler(StopwatchController stopwatchController, AndroidSynchronizationScheduler androidSynchronizationScheduler)
        {
            _stopwatchController = stopwatchController;
            _androidSynchronizationScheduler = androidSynchronizationScheduler;

            // Three minutes becomes 180000 ms; System.Timers.Timer repeats by default once
            // started, and it is not started here.
            var interval = TimeSpan.FromMinutes(3);
            _timer = new Timer(interval.TotalMilliseconds);
            _timer.Elapsed += OnTimerTick;
        }
        
        public void Start()
        {
            _stopwatchSubscription = _stopwatchController.Observe().SafeSubscribe(OnStopwatchEvent);
        }

        public void Stop()
        {
            // Null-conditional because Stop can run before Start has created a subscription.
            _stopwatchSubscription?.Dispose();
            _timer.Stop();
        }

        private void OnTimerTick(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            SynchronizeClientState();
        }
        
        private void SynchronizeClientState()
        {
            _androidSynchronizationScheduler.Schedule(SynchronizationRequestOperation.ClientStateSynchronization);
        }

        private void OnStopwatchEvent(IStopwatchSubjectEvent stopwatchSubjectEvent)
        {
            // Any event type, not only start or end, triggers one immediate request.
            SynchronizeClientState();
            if (stopwatchSubjectEvent is StopwatchStarted)
            {
                // Stopping before starting resets the countdown, so the next tick comes a full
                // three minutes after this start.
                _timer.Stop();
                _timer.Start();
            }
            else if (stopwatchSubjectEvent is StopwatchEnded)
            {
                _timer.Stop();
            }
        }
    }
}

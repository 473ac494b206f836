/*
 * Listens for the start and stop stopwatch broadcasts and republishes them as IStopwatchRequest
 * values on a Reactive subject. StartListening registers one receiver for both actions with the
 * application context and subscribes to its broadcasts. StopListening unregisters and releases
 * them, and each method returns early when the monitor is already in that state. A stop broadcast
 * yields a StopStopwatchRequest. A start broadcast yields a StartStopwatchRequest built from its
 * extras, or nothing when the tag combination extra is missing.
 */
using Android.App;
using Android.Content;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Monitors;
using CyveTor.Client.Android.Timelines.CommonHelpers;
using System;
using System.Reactive.Subjects;

namespace CyveTor.Client.Android.Monitors
{
    public class StopwatchIntentMonitor : IDisposable
    {
        public const string StopStopwatchIntent = 
            "com.oblatix.cyvetor.stopStopwatch";

        public const string StartStopwatchIntent = 
            "com.oblatix.cyvetor.startStopwatch";

        /// <summary>
        /// The subject is never completed here, so subscribers stay attached across StartListening
        /// and StopListening cycles.
        /// </summary>
        private readonly Subject<IStopwatchRequest> _stopwatchRequests =
            new Subject<IStopwatchRequest>();

        private BaseBroadcastReceiver _stopwatchChangeBroadcastReceiver;
        private IDisposable _stopwatchChangeObserver;

        public IObservable<IStopwatchRequest> ObserveStopwatchRequests() =>
            _stopwatchRequests;

        public void StartListening()
        {
            // A non-null receiver marks the monitor as listening, and this guard keeps a second
            // call from registering a second receiver.
            if (_stopwatchChangeBroadcastReceiver != null)
            {
                return;
            }

            _stopwatchChangeBroadcastReceiver = new BaseBroadcastReceiver();

            var intentFilter = new IntentFilter();
            intentFilter.AddAction(StartStopwatchIntent);
            intentFilter.AddAction(StopStopwatchIntent);

            Application.Context.RegisterReceiver(
                _stopwatchChangeBroadcastReceiver,
                intentFilter);

            _stopwatchChangeObserver = _stopwatchChangeBroadcastReceiver
                .Observe()
                .SafeSubscribe(OnBroadcastReceived);
        }

        public void StopListening()
        {
            if (_stopwatchChangeBroadcastReceiver == null)
            {
                return;
            }

            Application.Context.UnregisterReceiver(
                _stopwatchChangeBroadcastReceiver);
            _stopwatchChangeObserver.Dispose();
            _stopwatchChangeBroadcastReceiver.Dispose();
            // Clearing the field lets a later StartListening register a fresh receiver.
            _stopwatchChangeBroadcastReceiver = null;
        }

        private void OnBroadcastReceived(
            BroadcastReceived broadcastReceived)
        {
            var intent = broadcastReceived.Intent;

            var applicationLogIntentAction = $"Broadcast Intent {intent.Action}";
            ApplicationLog.WriteDebug(applicationLogIntentAction);

            if (intent.Action.Equals(StopStopwatchIntent))
            {
                Console.WriteLine($"Broadcast Intent {intent.Action}");
                _stopwatchRequests.OnNext(new StopStopwatchRequest());
            }
            else if (intent.Action.Equals(StartStopwatchIntent))
            {
                var notesField = intent.GetStringExtra(CyveTorIntentProperties.NotesField);
                var tagCombination = intent.GetStringExtra(CyveTorIntentProperties.TagCombination);

                // Notes may be null, but a start broadcast without a tag combination is dropped
                // and publishes no request.
                if (tagCombination == null)
                {
                    return;
                }

                _stopwatchRequests.OnNext(new StartStopwatchRequest(tagCombination, notesField));
            }
        }

        public void Dispose()
        {
            // Only the subscription and the receiver object are released here; unregistering from
            // the application context happens only in StopListening.
            _stopwatchChangeObserver?.Dispose();

            if (_stopwatchChangeBroadcastReceiver != null)
            {
                _stopwatchChangeBroadcastReceiver.Dispose();
                _stopwatchChangeBroadcastReceiver = null;
            }
        }
    }
}

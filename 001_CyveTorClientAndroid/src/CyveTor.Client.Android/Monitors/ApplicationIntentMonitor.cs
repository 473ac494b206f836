/*
 * Turns stopwatch start and stop broadcasts into StopwatchController calls. The constructor
 * creates its own StopwatchIntentMonitor and subscribes to its request stream right away, but
 * requests only arrive between StartListening and StopListening. A stop request stops the
 * stopwatch at the time stored in the request. A start request first looks up the colour for its
 * tag combination in ServerTagRepository. It then starts the stopwatch with that context and
 * colour.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Monitors;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;

namespace CyveTor.Client.Android.Monitors
{
    public class ApplicationIntentMonitor : IDisposable
    {
        private readonly StopwatchController _stopwatchController;
        private readonly StopwatchIntentMonitor _stopwatchIntentMonitor;
        private readonly ServerTagRepository _serverTagRepository;
        private readonly IDisposable _stopwatchContextChange;

        public StopwatchIntentMonitor StopwatchIntentMonitor => 
            _stopwatchIntentMonitor;

        public ApplicationIntentMonitor(
            StopwatchController stopwatchController,
            ServerTagRepository serverTagRepository)
        {
            _stopwatchController = stopwatchController;
            _serverTagRepository = serverTagRepository;
            _stopwatchIntentMonitor = new StopwatchIntentMonitor();
            _stopwatchContextChange = StopwatchIntentMonitor
                .ObserveStopwatchRequests()
                .SafeSubscribe(HandleStopwatchRequest);
        }

        public void StartListening()
        {
            StopwatchIntentMonitor.StartListening();
        }

        public void StopListening()
        {
            StopwatchIntentMonitor.StopListening();
        }

        /// <summary>
        /// This runs as async void from the subscription, so the subscriber does not wait for it,
        /// and a new request can arrive before the previous one has finished.
        /// </summary>
        private async void HandleStopwatchRequest(IStopwatchRequest stopwatchRequest)
        {
            if (stopwatchRequest is StopStopwatchRequest stopSwRequest)
            {
                await _stopwatchController.StopStopwatchAsync(stopSwRequest.StopTime);
            }
            else if (stopwatchRequest is StartStopwatchRequest startSwRequest)
            {
                // ConfigureAwait(false) lets StartStopwatchAsync continue on a thread other than
                // the one that received the request.
                var swCombinationColor = await _serverTagRepository.GetGroupCombinationColorAsync(
                    startSwRequest.StopwatchContext.TagCombination, 
                    System.Threading.CancellationToken.None)
                    .ConfigureAwait(false);

                await _stopwatchController.StartStopwatchAsync(
                    startSwRequest.StopwatchContext,
                    swCombinationColor);
            }
        }

        public void Dispose()
        {
            // Ending the subscription first stops any further requests from reaching
            // HandleStopwatchRequest while the intent monitor is released.
            _stopwatchContextChange.Dispose();
            _stopwatchIntentMonitor.Dispose();
        }
    }
}

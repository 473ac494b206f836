/*
 * Request to start the stopwatch. It carries a StopwatchContext built from the tag combination,
 * the notes and Clock.Now() at construction, so the start time is when the request was created.
 */
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Android.Stopwatch;

namespace CyveTor.Client.Android.Monitors
{
    public class StartStopwatchRequest : IStopwatchRequest
    {
        private readonly StopwatchContext _stopwatchContext;

        public StopwatchContext StopwatchContext => _stopwatchContext;

        public StartStopwatchRequest(string tagCombination, string notes)
        {
            _stopwatchContext = new StopwatchContext(
                tagCombination,
                notes,
                Clock.Now());
        }
    }
}

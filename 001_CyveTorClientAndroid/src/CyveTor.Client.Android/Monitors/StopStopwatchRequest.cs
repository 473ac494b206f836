/*
 * Request to stop the stopwatch. It stamps Clock.Now() at construction, so the stop time is when
 * the broadcast was handled.
 */
using System;
using Oblatix.CyveTor.Shared;

namespace CyveTor.Client.Android.Monitors
{
    public class StopStopwatchRequest : IStopwatchRequest
    {
        private readonly DateTimeOffset _stopTime;

        public DateTimeOffset StopTime => _stopTime;

        public StopStopwatchRequest()
        {
            _stopTime = Clock.Now();
        }
    }
}

/*
 * Event for a stopped stopwatch: it carries the unchanged context, the time it ended and a colour,
 * and it reports IsActive as false.
 */
using System;

namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchEnded : IStopwatchSubjectEvent
    {
        private readonly StopwatchContext stopwatchContext;
        private readonly string color;

        public StopwatchContext Context => stopwatchContext;

        public string Color => color;

        public DateTimeOffset EndTime { get; }

        /// <summary>
        /// Fixed at false, because nothing in this class sets it.
        /// </summary>
        public bool IsActive { get; } = false;

        public StopwatchEnded(StopwatchContext context, DateTimeOffset endTime, string color)
        {
            stopwatchContext = context;
            EndTime = endTime;
            this.color = color;
        }
    }
}

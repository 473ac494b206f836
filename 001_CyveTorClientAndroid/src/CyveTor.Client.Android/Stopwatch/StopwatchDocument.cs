/*
 * Read-only record of a stopwatch's tags, notes, start time and colour, in the form that is
 * written to and read from the document database.
 */
using System;

namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchDocument
    {
        public string Tags { get; private set; }

        public string Notes { get; private set; }

        public DateTimeOffset StartTime { get; private set; }

        public string Color { get; private set; }

        public StopwatchDocument(string tags, string notes, DateTimeOffset startTime, string color)
        {
            Tags = tags;
            Notes = notes;
            StartTime = startTime;
            Color = color;
        }
    }
}

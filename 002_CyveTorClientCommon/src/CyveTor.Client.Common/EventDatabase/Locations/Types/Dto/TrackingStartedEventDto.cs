/*
 * Immutable record of a tracking-start event: a UTC timestamp, an integer priority and a long
 * interval, each set once in the constructor and exposed as a read-only property.
 */
using System;

namespace CyveTor.Client.Common.EventDatabase.Locations.Types.Dto
{
    public class TrackingStartedEventDto : ILocationEventDatabaseEntry
    {
        private readonly DateTime utcTimestamp;
        private readonly int priority;
        private readonly long interval;

        public DateTime UtcTimestamp => utcTimestamp;
        public int Priority => priority;
        public long Interval => interval;

        public TrackingStartedEventDto(DateTime utcTimestamp, int priority, long interval)
        {
            this.utcTimestamp = utcTimestamp;
            this.priority = priority;
            this.interval = interval;
        }
    }
}

/*
 * Immutable record of one activity detection event: a UTC timestamp and two arrays of
 * string-to-integer pairs, set once in the constructor and exposed as read-only properties.
 */
using System;
using System.Collections.Generic;

namespace CyveTor.Client.Common.EventDatabase.Locations.Types.Dto
{
    public class ActivityDetectionEventDto : ILocationEventDatabaseEntry
    {
        private readonly DateTime utcTimestamp;
        private readonly KeyValuePair<string, int>[] probableActivities;
        private readonly KeyValuePair<string, int>[] confidence;

        public DateTime UtcTimestamp => utcTimestamp;
        public KeyValuePair<string, int>[] ProbableActivities => probableActivities;
        public KeyValuePair<string, int>[] Confidence => confidence;

        public ActivityDetectionEventDto(DateTime utcTimestamp, KeyValuePair<string, int>[] probableActivities, KeyValuePair<string, int>[] confidence)
        {
            this.utcTimestamp = utcTimestamp;
            // The arrays are kept by reference, so later changes to their elements show through
            // the properties.
            this.probableActivities = probableActivities;
            this.confidence = confidence;
        }
    }
}

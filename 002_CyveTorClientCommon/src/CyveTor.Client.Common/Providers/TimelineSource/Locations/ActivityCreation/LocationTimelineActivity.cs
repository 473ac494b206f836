/*
 * Represents a timed activity made of timeline detail entries and identified by a Guid key.
 * Instances change only by copying: each With method clones the activity, then alters the key or
 * times on the copy and leaves the original untouched. IsSameAs compares content only, so two
 * activities with different keys or times can still match.
 */
using System;
using System.Linq;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.ActivityCreation
{
    public class LocationTimelineActivity
    {
        public Guid Key { get; private set; }
        public LocationActivityTimelineDetails[] TimelineDetails { get; private set; }
        public DateTimeOffset StartTime { get; private set; }
        public DateTimeOffset EndTime { get; private set; }

        private LocationTimelineActivity(Guid key,
            DateTimeOffset startTime,
            DateTimeOffset endTime,
            LocationActivityTimelineDetails[] timelineDetails)
        {
            Key = key;
            TimelineDetails = timelineDetails;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Both overloads end here and always assign a fresh Guid from CreateNewKey; the details
        /// array is stored as given.
        /// </summary>
        public static LocationTimelineActivity CreateNew(DateTimeOffset startTime,
            DateTimeOffset endTime,
            LocationActivityTimelineDetails[] timelineDetails,
            string remoteClientAddress)
        {
            return new LocationTimelineActivity(CreateNewKey(), startTime, endTime, timelineDetails);
        }

        public static LocationTimelineActivity CreateNew(DateTimeOffset startTime, DateTimeOffset endTime,
                                                         LocationActivityTimelineDetails[] timelineDetails)
        {
            return CreateNew(startTime, endTime, timelineDetails, null);
        }

        public bool IsSameAs(LocationTimelineActivity activity)
        {
            // The length check runs first, so the indexed walk cannot run past either array.
            // Entries are matched by position, so [A, B] and [B, A] do not match, and two empty
            // arrays match. Key, StartTime and EndTime take no part.
            return activity != null &&
                   TimelineDetails.Length == activity.TimelineDetails.Length && 
                   Enumerable.Range(0, activity.TimelineDetails.Length).All(timelineDetailIndex =>
                                TimelineDetails[timelineDetailIndex].IsSameAs(activity.TimelineDetails[timelineDetailIndex]));
        }

        public LocationTimelineActivity WithNewKey()
        {
            var clone = Clone();
            clone.Key = CreateNewKey();
            return clone;
        }

        public LocationTimelineActivity WithStartTime(DateTimeOffset startTime)
        {
            var clone = Clone();
            clone.StartTime = startTime;
            return clone;
        }

        public LocationTimelineActivity WithEndTime(DateTimeOffset endTime)
        {
            var clone = Clone();
            clone.EndTime = endTime;
            return clone;
        }

        public LocationTimelineActivity WithTime(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            var clone = Clone();
            clone.StartTime = startTime;
            clone.EndTime = endTime;
            return clone;
        }

        private LocationTimelineActivity Clone()
        {
            // The copy keeps the same TimelineDetails array reference, so a change to an element
            // through one instance is seen by every copy.
            return new LocationTimelineActivity(Key, StartTime, EndTime, TimelineDetails);
        }

        protected static Guid CreateNewKey()
        {
            return Guid.NewGuid();
        }
    }
}

/*
 * Holds the state of one location timeline update: its start time, the lock on the timeline, the
 * processing state, the current timelines and whether synchronization is needed. Timelines starts
 * as just the locked timeline. SetTimelines replaces that array, and SetRequiresSynchronization
 * sets a flag that nothing here clears. Disposing releases the lock, so the state should be
 * disposed once the update ends.
 */
using CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.Locking;
using System;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations
{
    public class QueryableLocationTimelineUpdateState : IQueryableTimelineUpdateState, IDisposable
    {
        private readonly DateTime updateStartUtcTime;
        private readonly SingleTimelineLock timelineLock;
        private Timeline[] updatedTimelines;
        private bool requiresSynchronization;
        private readonly LocationProcessingTimelineState processingTimelineState;

        public DateTime UpdateStartUtcTime
        {
            get { return updateStartUtcTime; }
        }

        private SingleTimelineLock TimelineLock
        {
            get { return timelineLock; }
        }

        public Timeline[] Timelines
        {
            get { return updatedTimelines; }
            private set { updatedTimelines = value; }
        }

        public bool RequiresSynchronization
        {
            get { return requiresSynchronization; }
            private set { requiresSynchronization = value; }
        }

        public LocationProcessingTimelineState TimelineState
        {
            get { return processingTimelineState; }
        }

        public QueryableLocationTimelineUpdateState(
      DateTime updateStartUtcTime,
      SingleTimelineLock timelineLock, 
      LocationProcessingTimelineState timelineState)
        {
            this.updateStartUtcTime = updateStartUtcTime;
            this.timelineLock = timelineLock;
            this.processingTimelineState = timelineState;
            // This reads through TimelineLock, so the lock passed in must not be null.
            Timelines = new[] { TimelineLock.Timeline };
        }

        /// <summary>
        /// Replaces the whole array rather than adding to it.
        /// </summary>
        public void SetTimelines(Timeline[] updatedTimelines)
        {
            Timelines = updatedTimelines;
        }

        public void SetRequiresSynchronization()
        {
            RequiresSynchronization = true;
        }

        public void Dispose()
        {
            TimelineLock.Dispose();
        }
    }
}

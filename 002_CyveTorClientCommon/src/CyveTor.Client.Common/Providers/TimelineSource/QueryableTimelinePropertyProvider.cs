/*
 * Keeps a "lastActivityEndUtcTime" property on timelines and reports the latest such time across
 * the timelines of an update state. The public ensure method keeps the newest entry per timeline
 * key and resolves each one through the private per-timeline overload. That overload reuses a
 * stored value, refuses a timeline whose private changes are not yet matched by its public
 * committed range, or else has the property-updates handler derive the value from recent changes
 * and writes it through the timeline service. Values are stored as round-trip "O" strings and
 * parsed back the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Logging;
using CyveTor.Client.Tracker.Storage.LocalStoreWriting;
using Shared.Storage;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Common.Providers.TimelineSource
{
    public class QueryableTimelinePropertyProvider
    {
        #region Fields

        private readonly ITimelineService timelineService;
        private readonly ICommitingPropertyUpdatesHandler commitingPropertyUpdatesHandler;

        /// <summary>
        /// Single key used both to detect a stored value and to read back the value the service
        /// returns after a write.
        /// </summary>
        private const string LastActivityEndUtcTimeProperyName = "lastActivityEndUtcTime";

        #endregion

        #region Constructors

        public QueryableTimelinePropertyProvider(ITimelineService timelineService, ICommitingPropertyUpdatesHandler commitingPropertyUpdatesHandler)
        {
            this.timelineService = timelineService;
            this.commitingPropertyUpdatesHandler = commitingPropertyUpdatesHandler;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null time yields a null update rather than an empty one; otherwise the value is the
        /// "O" text that Parse reads back.
        /// </summary>
        public static TimelinePropertyUpdates CreateLastActivityPropertyUpdate(DateTime? utcTime)
        {
            return
                utcTime == null ? null :
                TimelinePropertyUpdates.Empty.Set(LastActivityEndUtcTimeProperyName, ToString(utcTime.Value), true);
        }

        /// <summary>
        /// Ensures that specified property is stored in TimelineProperty and returns the value of property change.
        /// </summary>
        public async Task<DateTime?> EnsureLastActivityEndUtcTimePropertyAsync(IQueryableTimelineUpdateState updateState, CancellationToken cancellationToken)
        {
            // Empty Timelines gives no iterations and a null result; an exception from any
            // timeline stops the loop and propagates.
            var lastChangeTimelines = GetLastChangeTimelines(updateState.Timelines);
            DateTime? lastActivityEndUtcTime = null;

            foreach (var changedTimeline in lastChangeTimelines)
            {
                var updater = await EnsureLastActivityEndUtcTimePropertyAsync(updateState, changedTimeline, cancellationToken).ConfigureAwait(false);
                // A null result replaces only a null running value, and a null compared with a
                // time is false, so null, T1, later T2 yields T2.
                if (lastActivityEndUtcTime == null || updater.Item1 > lastActivityEndUtcTime)
                    lastActivityEndUtcTime = updater.Item1;
            }

            return lastActivityEndUtcTime;

            // Union drops duplicate entries, then for each key only the entry with the highest
            // sequence is kept, e.g. sequences 7 and 9 for one key keep 9.
            Timeline[] GetLastChangeTimelines(Timeline[] timelines)
            {
                return updateState.Timelines.Union(timelines)
                    .GroupBy(e => e.TimelineKey)
                    .Select(e => e.OrderByDescending(c => c.Timestamp.Sequence).First()).ToArray();
            }
        }

        private static string ToString(DateTime time)
        {
            // The "O" pattern keeps full ticks and the kind marker, so Parse with RoundtripKind
            // restores the exact value and UTC kind.
            return time.ToString("O");
        }

        private static DateTime? Parse(TimelineProperty property)
        {
            // Missing property or value gives null, but text not in "O" form makes ParseExact
            // throw a FormatException.
            return property == null || property.Value == null ? (DateTime?)null : DateTime.ParseExact(property.Value, "O", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private async Task<Tuple<DateTime?, Timeline>> EnsureLastActivityEndUtcTimePropertyAsync(IQueryableTimelineUpdateState updateState, Timeline timeline, CancellationToken cancellationToken)
        {
            if (timeline == null) throw new ArgumentException(nameof(timeline));

            // A stored value is returned as is; a null second item means nothing was written.
            if (timeline.Properties.ContainsKey(LastActivityEndUtcTimeProperyName))
            {
                return new Tuple<DateTime?, Timeline>(Parse(timeline.Properties[LastActivityEndUtcTimeProperyName]), null);
            }

            if (timeline.PrivateChangeLog != null)
            {
                var lastMasterChangeSequence = Client.Synchronization.LastMasterChangeSequenceHelper.GetLastMasterChangeSequence(timeline);
                if (lastMasterChangeSequence != null)
                {
                    // A null CommitedRange makes the right side null, which never equals a
                    // non-null sequence, so the timeline counts as unsynced.
                    if (lastMasterChangeSequence != timeline.PublicChangeLog.CommitedRange?.To.Sequence)
                    {
                        // The helper runs on the update state before the exception is thrown, so
                        // it happens even though this call fails.
                        HackUpdateTimelinePropertyHelper.Update(updateState);
                        throw new TimelineNotYetSynchronizedException($"{LastActivityEndUtcTimeProperyName} hasn't been calculated yet.", new InvalidOperationException($"To be able to calculate {LastActivityEndUtcTimeProperyName} for timeline {timeline.Schema.Type.Name} it must be synced before"));
                    }
                }
            }

            var id = timeline.GetLastChangeId();
            // No last change means nothing to compute from, so the result is null and no write
            // happens.
            if (id == null) return new Tuple<DateTime?, Timeline>(null, null);

            var searchWindowSize = 5000;
            // The window ends at the last change, e.g. sequence 12000 asks for 7000 to 12000, at
            // most 5000 changes.
            var changes = await timelineService.GetChangesAsync(timeline.TimelineKey, id.Sequence - searchWindowSize, id.Sequence, count: searchWindowSize, cancellationToken: cancellationToken).ConfigureAwait(false);
            var updates = commitingPropertyUpdatesHandler.CreatePropertyUpdates(changes.Timeline, changes.Changes);
            // The handler may produce no updates, in which case nothing is written and the time is
            // null.
            if (updates == null) return new Tuple<DateTime?, Timeline>(null, null);
            var updatedTimeline = await timelineService.SetPropertyUpdatesAsync(timeline, updates, cancellationToken).ConfigureAwait(false);

            // The value is read from the timeline the service returns, so an absent key there
            // yields null.
            var result = updatedTimeline.Properties.GetValueOrDefault(LastActivityEndUtcTimeProperyName);
            var dateTime = Parse(result);
            ApplicationLog.WriteDebug($"Calculated {LastActivityEndUtcTimeProperyName} for timeline {timeline.Schema.Type.Name} = '{dateTime}'");

            return new Tuple<DateTime?, Timeline>(dateTime, updatedTimeline);
        }

        /// <summary>
        /// Writes the given time directly instead of deriving it from changes, then reads it back
        /// the same way as the ensure overload.
        /// </summary>
        private async Task<Tuple<DateTime?, Timeline>> SetLastActivityEndUtcTimePropertyAsync(Timeline timeline, DateTime utcTime, CancellationToken cancellationToken)
        {
            if (timeline == null) throw new ArgumentException(nameof(timeline));

            var updates = CreateLastActivityPropertyUpdate(utcTime);
            var updatedTimeline = await timelineService.SetPropertyUpdatesAsync(timeline, updates, cancellationToken).ConfigureAwait(false);

            var result = updatedTimeline.Properties.GetValueOrDefault(LastActivityEndUtcTimeProperyName);
            var dateTime = Parse(result);
            ApplicationLog.WriteDebug($"Calculated {LastActivityEndUtcTimeProperyName} for timeline {timeline.Schema.Type.Name} = '{dateTime}'");

            return new Tuple<DateTime?, Timeline>(dateTime, updatedTimeline);
        }

        #endregion
    }
}

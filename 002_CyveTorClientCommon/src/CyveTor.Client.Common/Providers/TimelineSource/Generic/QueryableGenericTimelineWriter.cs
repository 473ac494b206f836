/*
 * Writes queried activities into a single timeline as change records. PrepareAsync loads the
 * requested timelines into an update state, and FlushAsync later takes that state and the
 * activities. FlushAsync first makes sure each distinct query key has a group entity, reusing
 * stored groups and adding new ones. It then adds one activity change per positive-length
 * activity, pointing at its group. Change ids and entity ids continue from the timeline's last
 * values and from the pending list, and all changes are committed in one AddChangesAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.ObservableClocks;
using Oblatix.CyveTor.Shared.SystemInformation;
using CyveTor.Client.Tracker.Storage.LocalStoreWriting;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
namespace CyveTor.Client.Common.Providers.TimelineSource.Generic
{
    public class QueryableGenericTimelineWriter : IQueryableTimelineWriter
    {
        private readonly ITimelineService _timelineService;
        private readonly IDeviceInfoReader _deviceInfoReader;
        private readonly ICommitingPropertyUpdatesHandler _commitingPropertyUpdatesHandler;

        public QueryableGenericTimelineWriter(
            ITimelineService timelineService,
            IDeviceInfoReader deviceInfoReader,
            ICommitingPropertyUpdatesHandler commitingPropertyUpdatesHandler)
        {
            _timelineService = timelineService;
            _deviceInfoReader = deviceInfoReader;
            _commitingPropertyUpdatesHandler = commitingPropertyUpdatesHandler;
        }

        public async Task FlushAsync(IQueryableTimelineUpdateState updateState, DateTime? lastActivityUtcTime = null, IEnumerable<object> activities = null,
            CancellationToken cancellationToken = new CancellationToken())
        {
            // The state must come from PrepareAsync, and Single throws unless exactly one timeline
            // was loaded.
            var queryableUpdateState = (QueryableGenericTimelineUpdateState)updateState;
            var timeline = queryableUpdateState.Timelines.Single();
            var queryableActivities = activities.Cast<QueriedActivity>().ToArray();
            var changesToInsert = new List<Change>();
            var sequence = GetLastChangeId(changesToInsert, timeline);
            // Identifiers are made distinct by Key, keeping the first of each, so each key gets at
            // most one group lookup or one new group.
            var groupsMap = await PlaceQueriedActivity(timeline, queryableActivities.Select(x => x.Identifier).GroupBy(x => x.Key).Select(x => x.First()).ToArray(), 
                changesToInsert, sequence, GetGroupEntityId(changesToInsert, timeline), cancellationToken).ConfigureAwait(false);
            // Activities whose end is not after their start are skipped, and the rest are written
            // in start order.
            foreach (var queryableActivity in queryableActivities.Where(x => x.EndUtcTime > x.StartUtcTime).OrderBy(x => x.StartUtcTime))
            {
                // Start and end are converted to local time with milliseconds removed before the
                // interval is built.
                var from = new DateTimeOffset(queryableActivity.StartUtcTime.ToLocalTime()).RemoveMilliseconds();
                var to = new DateTimeOffset(queryableActivity.EndUtcTime.ToLocalTime()).RemoveMilliseconds();
                // Each id is worked out again from the pending list, so ids keep counting up past
                // the groups just added. For example, with timeline.EntityId 10 and two new groups
                // (11, 12), the first activity gets entity 13 and the next gets 14. The change id
                // is the next after the last pending or stored id, or a new random sequence when
                // there is none.
                changesToInsert.Add(Change.CreateNew(GetLastChangeId(changesToInsert, timeline)?.Next() ?? RandomSequence.CreateNew(),  
                    EntityTypes.Activity, GetGroupEntityId(changesToInsert, timeline) + 1, EntityValues.CreateNonNullValues(
                        new KeyValuePair<string, object>(AndroidTrackerEntityKeys.QueryId, queryableActivity.Identifier.Key),
                        new KeyValuePair<string, object>(AndroidTrackerEntityKeys.Name, queryableActivity.DisplayName),
                        new KeyValuePair<string, object>(AndroidTrackerEntityKeys.GroupEntityId, groupsMap[queryableActivity.Identifier.Key]),
                        ActivityTimeInterval.CreateValidOrNull(from, to).CreateFieldValue()
                    )));
            }
            var newChangesData = changesToInsert.ToArray();
            // When there are no changes, device information is not read and nothing is committed.
            if (newChangesData.Any())
            {
                var systemInfo = SystemInfo.Current;
                var deviceInfo = await _deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false);
#pragma warning disable CS0618
                var systemEnvironment = SystemEnvironment.CreateCurrent(systemInfo, deviceInfo);
#pragma warning restore CS0618
                // Property updates are built from the same array that is committed, so the two
                // stay consistent.
                var propertyUpdates = _commitingPropertyUpdatesHandler.CreatePropertyUpdates(timeline, newChangesData);
                await _timelineService.AddChangesAsync(timeline, newChangesData, propertyUpdates, systemEnvironment, true, cancellationToken).ConfigureAwait(false);
            }
        }

        public Task<IQueryableTimelineUpdateState> PrepareAsync(string[] timelineKeys, DateTime updateStartUtcTime, CancellationToken cancellationToken)
        {
            // Timelines are loaded one at a time in key order, so the state's array follows the
            // order of timelineKeys.
            async Task<IQueryableTimelineUpdateState> LoadTimelinesAsync()
            {
                var timelines = new List<Timeline>();
                foreach (var timelineKey in timelineKeys)
                {
                    timelines.Add(await _timelineService.GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false));
                }

                return new QueryableGenericTimelineUpdateState(updateStartUtcTime, timelines.ToArray());
            }

            return LoadTimelinesAsync();
        }

        /// <summary>
        /// Returns a map from query key to group entity id, and appends a Group change for each key
        /// not yet stored. The sequence and groupId parameters are local copies, so FlushAsync
        /// reads the next ids back from the pending list instead.
        /// </summary>
        private async Task<Dictionary<string, int>> PlaceQueriedActivity(Timeline timeline, QueriedActivityIdentifier[] activities, 
            List<Change> changes, RandomSequence sequence, int groupId, CancellationToken cancellationToken)
        {
            var result = new Dictionary<string, int>();
            foreach (var activity in activities)
            {
                var entityId = await _timelineService.GetEntityIdByEntityKeyAsync(timeline.TimelineKey, 
                    EntityTypes.Group, activity.Key, cancellationToken).ConfigureAwait(false);
                // A group already stored under this key is reused, and no change is added for it.
                if (entityId != null)
                {
                    result.Add(activity.Key, (int)entityId);
                    continue;
                }

                sequence = sequence?.Next() ?? RandomSequence.CreateNew();
                groupId++;
                // The color comes from the lowercased key, so keys that differ only in case give
                // the same color input.
                var randomColor = ColorHelper.ToRgbString(RandomColorGenerator.GetRandomColor(activity.Key.ToLowerInvariant()));
                changes.Add(Change.CreateNew(sequence, EntityTypes.Group, groupId, EntityValues.CreateNonNullValues(
                    new KeyValuePair<string, object>(AndroidTrackerEntityKeys.QueryId, activity.Key),
                    new KeyValuePair<string, object>(AndroidTrackerEntityKeys.Name, activity.DisplayName),
                    new KeyValuePair<string, object>(AndroidTrackerEntityKeys.Color, randomColor)
                    )));

                result.Add(activity.Key, groupId);
            }
            return result;
        }
        
        /// <summary>
        /// When nothing is pending, this returns the timeline's last change id, which may be null.
        /// Otherwise it returns the id of the last pending change, so ids follow one another.
        /// </summary>
        private static RandomSequence GetLastChangeId(List<Change> changesToInsert, Timeline timeline)
        {
            return !changesToInsert.Any() ? 
                timeline.GetLastChangeId() : 
                changesToInsert.Last().ChangeId;
        }

        /// <summary>
        /// Returns the highest entity id from the timeline and the pending changes, or the
        /// timeline's value when nothing is pending. Callers add one to it to get a new id.
        /// </summary>
        private static int GetGroupEntityId(List<Change> changesToInsert, Timeline timeline)
        {
            var max = !changesToInsert.Any() ? 
                0 :
                changesToInsert.Max(x => x.EntityId);
            return Math.Max(timeline.EntityId, max);
        }
    }
}

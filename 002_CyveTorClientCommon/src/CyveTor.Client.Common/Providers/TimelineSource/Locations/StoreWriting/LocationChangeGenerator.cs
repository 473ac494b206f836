/*
 * Turns location timeline activities into timeline changes against a cached or freshly loaded
 * per-timeline state. A caller locks a timeline through LockAndGetTimelineForUpdateAsync, gets its
 * state from GetTimelineState, passes commands to CreateChanges, and hands the resulting state to
 * CacheUpdatedTimelineState so the next GetTimelineState call can skip reloading groups.
 * CreateChanges makes sure every referenced place or movement group exists, creating a group
 * change first when it does not. It then adds an activity change for the group. A place activity
 * that directly continues the previous place activity of the same group extends that change
 * instead of creating a new one.
 */
namespace CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting
{
    using ActivityCreation;
    using Oblatix.CyveTor.Shared;
    using Oblatix.CyveTor.Shared.Helpers;
    using Oblatix.CyveTor.Shared.Profiling;
    using global::Shared.Storage;
    using global::Shared.Storage.Properties;
    using global::Shared.Storage.Reporting;
    using global::Shared.Storage.Timelines;
    using global::Shared.Storage.Timelines.ChangeLogs;
    using global::Shared.Storage.Timelines.Locking;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class LocationChangeGenerator
    {
        private readonly LocationChangeFactory changeFactory;
        private readonly global::Shared.Storage.TimelineEntities.GroupReader groupReader;
        private readonly TimelineLockService lockService;
        /// <summary>
        /// The only mutable field, set only by CacheUpdatedTimelineState; it is shared across
        /// calls, so one instance serves one sequence of lock, read, change and cache at a time.
        /// </summary>
        private LocationProcessingTimelineState timelineState;

        public LocationChangeGenerator(
            LocationChangeFactory changeFactory,
            global::Shared.Storage.TimelineEntities.GroupReader groupReader,
            TimelineLockService timelineLockService)
        {
            this.changeFactory = changeFactory;
            this.groupReader = groupReader;
            this.lockService = timelineLockService;
        }

        public async Task<SingleTimelineLock> LockAndGetTimelineForUpdateAsync(string[] timelineKeys, CancellationToken cancellationToken)
        {
            using (Profiler.Task("LockAndGetTimelineForUpdate", null))
            {
                // Only the first key is locked; an empty array, or a null first element, makes
                // FirstOrDefault yield null and throws.
                var timelineKey =
                    timelineKeys.FirstOrDefault()
                    ?? throw new InvalidOperationException("Can't get any timeline key");

                // The lock service is given a two-second timeout for acquiring the timeline.
                return
                    await this.lockService.LockAndGetTimelineForUpdateAsync(
                            timelineKey,
                            TimeSpan.FromSeconds(2),
                            cancellationToken)
                        .ConfigureAwait(false);
            }
        }

        public async Task<LocationProcessingTimelineState> GetTimelineState(Timeline timeline, CancellationToken cancellationToken)
        {
            // The cache is reused only if its newest pending change id matches the timeline's last
            // change id, or both are null; any other writer advancing the timeline forces a
            // reload.
            if (this.timelineState != null)
            {
                var lastCachedChange = this.timelineState.GetNewChanges().LastOrDefault();
                var isCacheCurrent = lastCachedChange == null
                    ? timeline.GetLastChangeId() == null
                    : lastCachedChange.ChangeId.Equals(timeline.GetLastChangeId());
                if (isCacheCurrent)
                {
                    // A clone is returned so that changes made for this timeline do not alter the
                    // cached instance until it is cached again.
                    return this.timelineState.CloneForTimeline(timeline);
                }
            }

            var groupsResult = await this.groupReader.GetGroupsAsync(
                timeline,
                true,
                cancellationToken).ConfigureAwait(false);
            var updatedState = new LocationProcessingTimelineState(timeline);
            // Each stored group registers its key, entity id and user-property flag, plus its
            // locations, so HandleActivity can later find existing groups by key.
            groupsResult.Groups.Each(AddGroup);

            return updatedState;

            void AddGroup(KeyValuePair<int, ReportGroup> group)
            {
                // A missing Grouper_HasUserProperties value becomes false through the nullable
                // cast and GetValueOrDefault.
                updatedState.UpdateGroup(group.Value.Key, group.Value.GroupId, ((bool?)group.Value.Other.GetValueOrDefault(WellKnownProperties.Grouper_HasUserProperties)).GetValueOrDefault());
                // Only groups of type "g:lat-lng" are treated as places; every other group type is
                // recorded as movement.
                updatedState.UpdatePlaceLocation(group.Value.GroupType == "g:lat-lng" ? LocationDocumentTypes.Place : LocationDocumentTypes.Movement, group.Value.Key, group.Value.ExtractLocations());
            }
        }

        /// <summary>
        /// Should be called after CreateChanges so the next GetTimelineState can compare this
        /// state's last new change with the timeline.
        /// </summary>
        public void CacheUpdatedTimelineState(LocationProcessingTimelineState timelineState)
        {
            this.timelineState = timelineState;
        }

        public void CreateChanges(LocationProcessingTimelineState timelineState, IEnumerable<object> commands)
        {
            // Only LocationTimelineActivity commands produce changes; all other command types are
            // silently ignored, and HandleActivity's result is discarded.
            commands.Each(
                v =>
                {
                    switch (v)
                    {
                        case LocationTimelineActivity activity:
                            this.HandleActivity(activity, timelineState);
                            break;
                    }
                });
        }

        /// <summary>
        /// Returns false only for a null activity, otherwise true; each detail yields at most one
        /// group change and one activity change, in that order.
        /// </summary>
        private bool HandleActivity(LocationTimelineActivity activity, LocationProcessingTimelineState timelineState)
        {
            if (activity == null)
            {
                return false;
            }

            foreach (var detail in activity.TimelineDetails)
            {
                // Runs first so that a group unknown to the state gets created and registered
                // before its id is looked up.
                this.HandleCreateIntent(detail.Group, timelineState);
                var groupId = this.GetExistingGroupId(timelineState, detail.GroupKey);
                // This is reached when the detail carries no group entity and its key is unknown,
                // or when the key lookup still fails after creation.
                if (!groupId.HasValue)
                {
                    throw new Exception("#137 Group must have entity id - " + timelineState.TimelineKey + " - " + detail.GroupKey);
                }

                Change activityChange;
                string groupType = detail.Group.GroupType;
                switch (groupType)
                {
                    case LocationDocumentTypes.Place:
                        // Joining can be disabled through SkipActivityJoin; then every place
                        // activity gets its own new change.
                        if (!timelineState.SkipActivityJoin
                            && TryGetLastChangeForActivity(groupId.Value, out var lastChange, out var lastInterval))
                        {
                            // The id allocators are passed as method groups rather than invoked,
                            // so ids are drawn only if the factory calls them; the merged interval
                            // keeps the earlier start and takes this activity's end.
                            activityChange = this.changeFactory.UpdatePlaceActivityChange(
                                lastChange,
                                timelineState.UpdateLastChangeId,
                                lastInterval.StartLocal,
                                activity.EndTime);

                            // A null result means the factory produced no update, so nothing is
                            // added for this detail.
                            if (activityChange == null)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            activityChange = this.changeFactory.CreatePlaceActivityChange(
                                timelineState.TimelineSchema,
                                timelineState.UpdateLastChangeId,
                                timelineState.UpdateLastEntityId,
                                detail.Name,
                                groupId.Value,
                                activity.StartTime,
                                activity.EndTime);
                        }

                        break;

                    case LocationDocumentTypes.Movement:
                        // Movement activities are never joined; each one creates a new change
                        // carrying the detail's points.
                        activityChange = this.changeFactory.CreateMovementActivityChange(
                            timelineState.TimelineSchema,
                            timelineState.UpdateLastChangeId,
                            timelineState.UpdateLastEntityId,
                            detail.Name,
                            groupId.Value,
                            activity.StartTime,
                            activity.EndTime,
                            detail.Points);
                        break;

                    default:
                        throw new InvalidOperationException("#137 Unknown group type: " + groupType);
                }

                // Recording the change here also makes it the candidate LastPlaceActivityChange
                // for the next detail when it is a place.
                timelineState.AddChange(activityChange, groupType, detail.GroupKey);
            }

            return true;

            // Example: if the last place change has Id 7 and its interval ends at time T, an
            // activity for group 7 starting exactly at T joins it; a start one tick later, or
            // group 8, does not.
            bool TryGetLastChangeForActivity(
                int activityGroupId,
                out Change foundChange,
                out ActivityTimeInterval activityTimeInterval)
            {
                activityTimeInterval = null;
                foundChange = timelineState.LastPlaceActivityChange;

                // The group id is read from the change's new Id value; a missing value yields
                // null, which never equals an int, so there is no match.
                if (foundChange == null
                    || foundChange.NewValues.GetValueOrDefault<int?>(EntityPropertyNames.Id, null) != activityGroupId)
                {
                    return false;
                }

                activityTimeInterval = foundChange.NewValues.GetActivityTimeInterval();
                // Requires exact equality of the previous end and the new start; touching
                // intervals merge, but gaps or overlaps do not.
                return activityTimeInterval.End == activity.StartTime;
            }
        }

        private void HandleCreateIntent(LocationTimelineGroup groupEntity, LocationProcessingTimelineState timelineState)
        {
            if (groupEntity == null)
            {
                return;
            }

            // Existing groups, whether loaded from storage or created earlier in this batch, are
            // not created again, so repeated keys produce at most one group change.
            var existingGroupId = this.GetExistingGroupId(timelineState, groupEntity.Key);

            if (existingGroupId.HasValue)
            {
                return;
            }

            Change groupChange;
            string groupType = groupEntity.GroupType;
            switch (groupType)
            {
                case LocationDocumentTypes.Place:
                    // Unlike the activity path, both allocators are invoked here, change id before
                    // entity id, so every group creation draws one of each.
                    groupChange = this.changeFactory.CreatePlaceGroupChange(
                        timelineState.UpdateLastChangeId(),
                        timelineState.UpdateLastEntityId(),
                        groupEntity.Name,
                        groupEntity.Color.ToRgbString(),
                        null,
                        groupEntity.Icon16,
                        groupEntity.Icon32,
                        null,
                        groupEntity.Key,
                        groupEntity.Location);
                    break;

                case LocationDocumentTypes.Movement:
                    groupChange = this.changeFactory.CreateMovementGroupChange(
                        timelineState.UpdateLastChangeId(),
                        timelineState.UpdateLastEntityId(),
                        groupEntity.Name,
                        groupEntity.Color.ToRgbString(),
                        null,
                        groupEntity.Icon16,
                        groupEntity.Icon32,
                        null,
                        groupEntity.Key);
                    break;

                default:
                    throw new InvalidOperationException("#137 Unknown group type: " + groupEntity.GroupType);
            }

            // Adding the change under the group's key lets later GetExistingGroupId calls for that
            // key succeed.
            timelineState.AddChange(groupChange, groupEntity.GroupType, groupEntity.Key);
        }

        /// <summary>
        /// Converts the try-pattern lookup into a nullable id, null meaning the key is unknown to
        /// the state.
        /// </summary>
        private int? GetExistingGroupId(LocationProcessingTimelineState timelineState, string groupKey)
            => timelineState.TryGetGroupEntityIdByGroupKey(groupKey, out var existingGroupId) ? (int?)existingGroupId : null;
    }
}

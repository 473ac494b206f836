/*
 * Turns queried place and movement activities into location timeline changes and commits them.
 * PrepareAsync locks the requested timelines through the change generator and wraps the lock and
 * the loaded processing state in an update state. FlushAsync takes that state back and converts
 * each activity through the activity factory. It makes sure the last place activity change is
 * known, lets the generator create changes, commits any new ones through the timeline service and
 * caches the processing state. The lock is disposed here only when building the update state
 * fails; otherwise it is handed on inside the returned state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.ObservableClocks;
using Oblatix.CyveTor.Shared.SystemInformation;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.ActivityCreation;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Query;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.StoreWriting;
using CyveTor.Client.Storage;
using CyveTor.Client.Tracker.Storage.LocalStoreWriting;
using Shared.Storage;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Reporting.ActivityReport.ActivityReader;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.Locking;

namespace CyveTor.Client.Common.Providers.TimelineSource.Locations
{
    public class QueryableLocationTimelineWriter : IQueryableTimelineWriter
    {
        private readonly IActivityReader activityReader;
        private readonly LocationChangeGenerator changeGenerator;
        private readonly ITimelineService timelineService;
        private readonly LocationTimelineActivityFactory timelineActivityFactory;
        private readonly IDeviceInfoReader deviceInfoReader;
        private readonly ReportService reportService;
        private readonly ICommitingPropertyUpdatesHandler commitingPropertyUpdatesHandler;

        public QueryableLocationTimelineWriter(LocationChangeGenerator changeGenerator,
            LocationTimelineActivityFactory timelineActivityFactory, IDeviceInfoReader deviceInfoReader, IActivityReader activityReader,
            ITimelineService timelineService, ReportService reportService, ICommitingPropertyUpdatesHandler commitingPropertyUpdatesHandler)
        {
            this.changeGenerator = changeGenerator;
            this.timelineService = timelineService;
            this.timelineActivityFactory = timelineActivityFactory;
            this.deviceInfoReader = deviceInfoReader;
            this.activityReader = activityReader;
            this.reportService = reportService;
            this.commitingPropertyUpdatesHandler = commitingPropertyUpdatesHandler;
        }

        public async Task<IQueryableTimelineUpdateState> PrepareAsync(string[] timelineKeys, DateTime updateStartUtcTime,
            CancellationToken cancellationToken)
        {
            // The lock is taken before the timeline state is read, so the state comes from the
            // locked timeline.
            var @lock = await changeGenerator.LockAndGetTimelineForUpdateAsync(timelineKeys, cancellationToken).ConfigureAwait(false);
            try
            {
                return new QueryableLocationTimelineUpdateState(updateStartUtcTime, @lock, await changeGenerator.GetTimelineState(@lock.Timeline, cancellationToken).ConfigureAwait(false));
            }
            catch (Exception)
            {
                @lock.Dispose();
                throw;
            }
        }

        public async Task FlushAsync(IQueryableTimelineUpdateState updateState, DateTime? lastActivityUtcTime,
            IEnumerable<object> activities, CancellationToken cancellationToken)
		{
            // The update state must be the one PrepareAsync returned; any other implementation
            // fails this cast.
            var processingState = ((QueryableLocationTimelineUpdateState)updateState).TimelineState;
            var locationActivities = new List<object>();
            DateTime? activityStartTime = null;

            // Cast throws for any item that is not an ILocationQueriedActivity, and the check
            // below throws NotSupportedException for any other location activity type.
            foreach (var activity in activities.Cast<ILocationQueriedActivity>())
            {
                // UTC times are shifted to local time before the factory sees them; milliseconds
                // are removed from both ends.
                var start = ((DateTimeOffset)activity.StartUtcTime.ToLocalTime()).RemoveMilliseconds();
                var end = ((DateTimeOffset)activity.EndUtcTime.ToLocalTime()).RemoveMilliseconds();
                
                LocationTimelineActivity locationActivity;
                if (!(activity is MovementQueriedActivity movementActivity))
                {
                    if (!(activity is PlaceQueriedActivity placeActivity))
                        throw new NotSupportedException();
                    // Only place activities set this, and only the first one does. A batch of
                    // movements alone leaves it null, so the method returns below without writing
                    // anything.
                    if (activityStartTime == null)
                        activityStartTime = activity.StartUtcTime;
                    locationActivity = timelineActivityFactory.CreatePlaceActivity(start, end, placeActivity.GroupKey, placeActivity.Location);
                }
                else
                {
                    locationActivity = timelineActivityFactory.CreateMovementActivity(start, end, movementActivity.GroupKey, movementActivity.Movement);
                }
                
                // The factory may return null, and such activities are dropped.
                if(locationActivity != null)
                    locationActivities.Add(locationActivity);
            }
           
            if (activityStartTime == null)
                return;

            // This has to run before CreateChanges, which works on the same processing state.
            await PopulatePlacesLastChangeAsync(processingState, activityStartTime.Value, cancellationToken).ConfigureAwait(false);

            changeGenerator.CreateChanges(processingState, locationActivities);
            // The committed timeline returned here is not used; the processing state is cached
            // either way.
            await GetUpdatedTimelineAsync(processingState.Timeline, processingState.GetNewChanges(), cancellationToken).ConfigureAwait(false);
            changeGenerator.CacheUpdatedTimelineState(processingState);
        }

        private async Task PopulatePlacesLastChangeAsync(LocationProcessingTimelineState processingState, 
            DateTime activityStartTime, CancellationToken cancellationToken)
        {
            // Once the state knows its last place change, the report is not consulted again.
            if (processingState.LastPlaceActivityChange != null)
                return;

            Oblatix.CyveTor.Shared.Logging.ApplicationLog.WriteInfo("Tracker location timeline writer is populating last place activity from activity report.", Array.Empty<object>());

            // Waits up to five seconds for the activity report to reach the timeline's last change
            // sequence, or 0 when there is no change yet.
            var report = await reportService.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), processingState.Timeline.PublishKey, 
                    processingState.Timeline.GetLastChangeId()?.Sequence ?? 0, TimeSpan.FromSeconds(5), cancellationToken)
                    .ConfigureAwait(false);

            // A missing report or a different position both throw. For example, if the last
            // sequence is 42 and the report stands at 40, the method fails rather than reading
            // stale activities.
            if (!object.Equals(report?.SubscriptionPosition, processingState.Timeline.GetLastChangeId()?.Sequence ?? 0))
                throw new InvalidOperationException("Report for key '" + processingState.Timeline.TimelineKey + "' have not been caught up. " +
                        string.Format("Set timeout is not long enough. SubscriptionPosition '{0}' was expected, report reports position on '{1}'",
                            processingState.Timeline.GetLastChangeId(), report?.SubscriptionPosition));
            
            // Reads the one-second window in local time that ends at the first place activity's
            // start, which finds the activity just before this batch.
            var activities = await activityReader.GetActivitiesAsync(processingState.Timeline, activityStartTime.ToLocalTime().AddSeconds(-1), 
                    activityStartTime.ToLocalTime(), false, cancellationToken).ConfigureAwait(false);
            // The last value in the dictionary's enumeration order is taken as the preceding
            // activity.
            var lastActivity = activities.Activities.Values.LastOrDefault();
            if (lastActivity != null)
            {
                // Fetches only the change that the activity's current change id points to.
                var timeline = await timelineService.GetChangesAsync(processingState.TimelineKey, new List<RandomSequence>() { lastActivity.CurrentChangeId }, cancellationToken)
                        .ConfigureAwait(false);           
                
                // SingleOrDefault throws if more than one change comes back.
                var lastPlaceActivityChange = timeline.Changes.SingleOrDefault();
                if (lastPlaceActivityChange != null)
                    processingState.SetLastPlaceActivityChange(lastPlaceActivityChange);
            }
        }

        private async Task<Timeline> GetUpdatedTimelineAsync(Timeline timeline, Change[] changes, CancellationToken cancellationToken)
        {
            // With no changes, neither device info nor the timeline service is touched.
            if (!changes.Any())
                return timeline;

            var systemInfo = SystemInfo.Current;
            var deviceInfo = await deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false);
            var environment = SystemEnvironment.CreateCurrent(systemInfo, deviceInfo);
            // The property updates are built from the same timeline and changes that are being
            // added.
            timeline = await timelineService.AddChangesAsync(timeline, changes,
                        commitingPropertyUpdatesHandler.CreatePropertyUpdates(timeline, changes), environment, true, cancellationToken)
                    .ConfigureAwait(false);
            return timeline;
        }
    }
}

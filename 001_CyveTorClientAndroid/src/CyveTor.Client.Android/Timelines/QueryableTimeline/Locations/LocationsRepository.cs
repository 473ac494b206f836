/*
 * Reads location-history activities from the user's selected locations timeline and updates
 * location groups on it. GetActivitiesAsync resolves the timeline, waits briefly for the activity
 * report to catch up with the timeline's latest change, reads the activities and turns each into a
 * LocationHistoryActivity. It then splits them by day, filters them to the requested range, orders
 * them and attaches location suggestions. UpdatePlaceAsync holds an update lock on the same
 * timeline while LocationService changes the group. Both methods throw ArgumentException when no
 * locations timeline is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Android.Timelines.Common;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Common.Providers.TimelineSource.Locations;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using Shared.Storage;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Reporting.ActivityReport.ActivityReader;
using Shared.Storage.Locations;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.Locking;
using Shared.Storage.TimelineEntities;

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations
{
    public class LocationsRepository : IActivityEntityRepository<LocationHistoryActivity>
    {
        private readonly IActivityReader activityReader;
        private readonly LocationService locationService;
        private readonly LocationSuggestionsService locationSuggestionsService;
        private readonly TimelineLockService timelineLockService;
        private readonly TimelineProvider timelineProvider;
        private readonly ReportService reportService;
        private readonly ITimelineService timelineService;

        public LocationsRepository(
            IActivityReader activityReader,
            ITimelineService timelineService,
            TimelineLockService timelineLockService,
            TimelineProvider timelineProvider,
            ReportService reportService,
            LocationService locationService,
            LocationSuggestionsService locationSuggestionsService)
        {
            this.activityReader = activityReader;
            this.timelineLockService = timelineLockService;
            this.locationService = locationService;
            this.locationSuggestionsService = locationSuggestionsService;
            this.timelineProvider = timelineProvider;
            this.reportService = reportService;
            this.timelineService = timelineService;
        }

        public async Task<LocationHistoryActivity[]> GetActivitiesAsync(
            DateTime fromDate,
            DateTime toDate,
            CancellationToken cancellationToken)
        {
            // Fails before any I/O when no locations timeline is selected.
            var timelineInfo = timelineProvider.LocationsTimeline ?? throw new ArgumentException("Timeline is not selected for user.");

            // The caller's token is not passed here, so cancellation cannot stop this lookup. A
            // null timeline is reported with the same error as having no selection.
            var timeline = await timelineService.GetTimelineAsync(timelineInfo.TimelineKey, CancellationToken.None).ConfigureAwait(false);
            if (timeline == null) throw new ArgumentException("Timeline is not selected for user.");

            // Waits up to four seconds for the activity report to reach the sequence of the
            // timeline's last change. A timeline with no changes waits for sequence 0.
            var token = await reportService.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), timeline.PublishKey, timeline.GetLastChangeId()?.Sequence ?? 0, TimeSpan.FromSeconds(4), cancellationToken).ConfigureAwait(false);
            // When the wait returns null, an empty reader result is used, so the method returns an
            // empty array.
            var result = token == null ? new ActivityReaderResult() : await activityReader.GetActivitiesAsync(timeline, fromDate, toDate, false, CancellationToken.None).ConfigureAwait(false);
            // Unresolved suggestions are rescheduled whether or not any activities were read.
            await locationSuggestionsService.RescheduleUnresolvedSuggestionsAsync(cancellationToken).ConfigureAwait(false);

            // The local offset is captured once, so every display time in this call uses it,
            // whatever the activity's date. For example, 10:00 UTC with an offset of +02:00
            // displays as 12:00.
            var offset = Clock.Now().Offset;

            // Each activity is paired with the first group that has its GroupId, or null if none
            // matches. Each converted activity is split into per-day pieces. A piece is kept only
            // when its display start date is on or after fromDate and its display end date is on
            // or before toDate. The kept pieces are sorted by display start. The suggestion for
            // each one is then fetched by blocking on .Result.
            return result
               .Activities.Values
               .Select(x => new
               {
                   Instance = x,
                   Group = result.Groups.Values.FirstOrDefault(y => y.GroupId == x.GroupId)
               })
               .Select(x =>
               {
                   // Speed groups take their movement from the activity together with its group.
                   if (x.Instance.GroupType == "g:speed")
                   {
                       return new LocationHistoryActivity(
                           x.Instance.GroupType,
                           x.Instance.ExtractMovement(x.Group),
                           x.Instance.ActivityId,
                           x.Instance.GroupId,
                           x.Instance.Key,
                           x.Instance.StartTime,
                           x.Instance.EndTime,
                           x.Instance.StartTime.ToOffset(offset),
                           x.Instance.EndTime.ToOffset(offset),
                           x.Instance.Name,
                           x.Instance.Notes,
                           $"#{x.Instance.Color}");
                   }
                   // Every other group type takes its locations from the activity alone.
                   return new LocationHistoryActivity(
                           x.Instance.GroupType,
                           x.Instance.ExtractLocations(),
                           x.Instance.ActivityId,
                           x.Instance.GroupId,
                           x.Instance.Key,
                           x.Instance.StartTime,
                           x.Instance.EndTime,
                           x.Instance.StartTime.ToOffset(offset),
                           x.Instance.EndTime.ToOffset(offset),
                           x.Instance.Name,
                           x.Instance.Notes,
                           $"#{x.Instance.Color}"
                           );
               })
               .SelectMany(a => a.SplitActivityByDay())
               .Where(a => a.DisplayStartTime.Date >= fromDate && a.DisplayEndTime.Date <= toDate)
               .OrderBy(x => x.DisplayStartTime)
               .ToArray()
               .AppendLocationSuggestion(x => locationSuggestionsService.GetLocationSuggestionAsync(x.Location.DisplayPoint, cancellationToken).Result);
        }

        /// <summary>
        /// Renames a location group and, when archiveUntil is given, limits the change to
        /// activities starting at or after it. The optional location is passed as a field value.
        /// </summary>
        public async Task<TimelineEntityUpdateFeedbackResult> UpdatePlaceAsync(int groupId,
            string newName,
            DateTimeOffset? archiveUntil,
            bool checkIfArchiveRequired,
            LatLngBoundaries location,
            CancellationToken cancellationToken)
        {
            // GetTimelineInfo throws before any lock is requested. Waiting for the lock is limited
            // to thirty seconds.
            SingleTimelineLock singleTimelineLock
                = await timelineLockService.LockAndGetTimelineForUpdateAsync(GetTimelineInfo().TimelineKey, TimeSpan.FromSeconds(30), cancellationToken).ConfigureAwait(false);
            try
            {
                // This minimum matters only when archiveUntil has a value. Without one, the
                // predicate passed below is null.
                DateTimeOffset minimum = archiveUntil ?? DateTimeOffset.MinValue;

                // A null location becomes an empty field array. Otherwise the array holds the
                // single field built by CreateFieldValue.
                return await locationService.UpdateLocationGroupAsync(
                    singleTimelineLock.Timeline,
                    groupId,
                    newName,
                    (archiveUntil.HasValue) ? new Func<ActivityReportActivity, bool>(x => x.StartTime >= minimum) : null,
                    checkIfArchiveRequired,
                    location == null ? new KeyValuePair<string, object>[0] : new KeyValuePair<string, object>[] { location.CreateFieldValue() },
                    cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Runs even when the update throws, so the timeline lock is always released.
                singleTimelineLock?.Dispose();
            }
        }

        /// <summary>
        /// Repeats the selection check from GetActivitiesAsync and returns the selected timeline's
        /// info.
        /// </summary>
        private TimelineInfo GetTimelineInfo()
        {
            var timelineInfo = timelineProvider.LocationsTimeline;
            if (timelineInfo == null) throw new ArgumentException("Timeline is not selected for user.");
            return timelineInfo;
        }
    }
}

namespace Shared.Storage.Locations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Shared.Storage.Reporting;
    using Shared.Storage.Reporting.ActivityReport;
    using Shared.Storage.TimelineEntities;
    using Shared.Storage.Timelines;
    using Shared.Storage.Timelines.ChangeLogs;

    /// <summary>
    /// Updates the place groups of a locations timeline.
    /// </summary>
    public class LocationService
    {
        private readonly ITimelineService _timelineService;
        private readonly ReportService _reportService;

        public LocationService(ITimelineService timelineService, ReportService reportService)
        {
            _timelineService = timelineService;
            _reportService = reportService;
        }

        /// <summary>
        /// Renames a place group and sets the given values on it. With keepActivity, the visits it does not keep
        /// stay with the place as it was, in an archived copy of the group (when checkIfArchiveRequired, only if there are any).
        /// </summary>
        public async Task<TimelineEntityUpdateFeedbackResult> UpdateLocationGroupAsync(Timeline timeline, int groupId, string name,
            Func<ActivityReportActivity, bool> keepActivity, bool checkIfArchiveRequired, KeyValuePair<string, object>[] values, CancellationToken cancellationToken)
        {
            var report = await _reportService.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), timeline.PublishKey,
                timeline.GetLastChangeId()?.Sequence ?? 0, TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);
            if (report == null || !report.Groups.TryGetValue(groupId, out var group))
            {
                throw new ArgumentException("No place group " + groupId, nameof(groupId));
            }

            var changeId = timeline.GetLastChangeId();
            var entityId = timeline.EntityId;
            var changes = new List<Change>();
            RandomSequence NextChangeId() => changeId = changeId?.Next() ?? RandomSequence.CreateNew();

            var archived = keepActivity == null ? new ActivityReportActivity[0] : report.Activities.Values.Where(a => a.GroupId == groupId && !keepActivity(a)).ToArray();
            if (keepActivity != null && (archived.Any() || !checkIfArchiveRequired))
            {
                var archiveId = ++entityId;
                changes.Add(Change.CreateNew(NextChangeId(), EntityTypes.Group, archiveId, new EntityValues(group.Other)
                    .AddOrReplaceWith(new KeyValuePair<string, object>(EntityPropertyNames.Key, group.Key + "/archived/" + archiveId))));
                changes.AddRange(archived.Select(a => Change.CreateNew(NextChangeId(), EntityTypes.Activity, a.ActivityId, a.Values
                    .AddOrReplaceWith(new KeyValuePair<string, object>(EntityPropertyNames.Id, archiveId)))));
            }

            changes.Add(Change.CreateNew(NextChangeId(), EntityTypes.Group, groupId, new EntityValues(group.Other)
                .AddOrReplaceWith(values.Append(new KeyValuePair<string, object>(EntityPropertyNames.Name, name)).ToArray())));

            var saved = await _timelineService.AddChangesAsync(timeline, changes.ToArray(), null, null, true, cancellationToken).ConfigureAwait(false);
            return new TimelineEntityUpdateFeedbackResult(saved, changes.Select(c => c.EntityId).Distinct().ToArray());
        }
    }
}

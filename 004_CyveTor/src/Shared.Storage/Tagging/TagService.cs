namespace Shared.Storage.Tagging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared.Helpers;
    using Oblatix.CyveTor.Shared.Tags;

    using Shared.Storage.Reporting;
    using Shared.Storage.Reporting.ActivityReport;
    using Shared.Storage.Reporting.ActivityReport.ActivityReader;
    using Shared.Storage.Timelines;
    using Shared.Storage.Timelines.ChangeLogs;

    /// <summary>
    /// Saves tag activities on a tag timeline: a group for each tag, a group list for each combination of tags, an activity for each entry.
    /// </summary>
    public class TagService
    {
        private readonly ITimelineService _timelineService;
        private readonly ReportService _reportService;
        private readonly IActivityReader _activityReader;

        public TagService(ITimelineService timelineService, ReportService reportService, IActivityReader activityReader)
        {
            _timelineService = timelineService;
            _reportService = reportService;
            _activityReader = activityReader;
        }

        public async Task<SaveTagActivityResult> SaveAsync(Timeline timeline, TagActivityToSave[] activities, TagMode tagMode, DateTime fromDate, DateTime toDate,
            Dictionary<string, GroupColor> groupColors, Dictionary<string, string> groupNames, CancellationToken cancellationToken)
        {
            var report = await WaitForReportAsync(timeline, cancellationToken).ConfigureAwait(false);
            var writer = new ChangeWriter(timeline);
            var reportActivities = report.Activities.Values.ToList();
            foreach (var activity in activities)
            {
                var tags = TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(activity.TagCombination);
                var groupIds = tags.Select(tag => writer.EnsureEntity(EntityTypes.Group, report.Groups.Values.Select(g => (g.GroupId, g.Key)), tag.ToLowerInvariant(), () => new[]
                {
                    Value(EntityPropertyNames.Name, groupNames.TryGetValue(tag, out var name) ? name : tag),
                    Value(EntityPropertyNames.Color, ColorOf(groupColors, tag))
                })).ToArray();
                var groupListKey = string.Join(TagUtil.Separator.ToString(), tags.Select(t => t.ToLowerInvariant()));
                var groupListId = writer.EnsureEntity(EntityTypes.GroupList, report.GroupLists.Values.Select(l => (l.GroupListId, l.Key)), groupListKey, () => new[]
                {
                    Value(EntityPropertyNames.Name, TagUtil.GetDisplayName(tags)),
                    Value(EntityPropertyNames.GroupIds, groupIds),
                    Value(EntityPropertyNames.Color, groupColors.TryGetValue(activity.TagCombination, out var color) ? color.Color : null)
                });

                if (tagMode == TagMode.Intelligent)
                {
                    CutOverlappedActivities(writer, reportActivities, activity);
                }

                writer.Add(EntityTypes.Activity, activity.ActivityId ?? writer.NextEntityId(), new[]
                {
                    Value(EntityPropertyNames.Name, activity.TagCombination),
                    Value(EntityPropertyNames.Notes, activity.Notes),
                    Value(EntityPropertyNames.GroupListId, groupListId),
                    Value(EntityPropertyNames.Id, groupIds.FirstOrDefault()),
                    activity.Interval.CreateFieldValue()
                });
            }

            var saved = await _timelineService.AddChangesAsync(timeline, writer.Changes.ToArray(), null, null, true, cancellationToken).ConfigureAwait(false);
            await WaitForReportAsync(saved, cancellationToken).ConfigureAwait(false);
            return new SaveTagActivityResult
            {
                Timeline = saved,
                ActivitiesAfterUpdate = await _activityReader.GetActivitiesAsync(saved, fromDate, toDate, false, cancellationToken).ConfigureAwait(false)
            };
        }

        public async Task<DeleteTagActivityResult> DeleteTagActivityAsync(Timeline timeline, Report report, int activityId, CancellationToken cancellationToken)
        {
            if (report == null || !report.Activities.TryGetValue(activityId, out var activity))
            {
                return null;
            }

            var writer = new ChangeWriter(timeline);
            writer.Add(EntityTypes.Activity, activityId, activity.Values.AddOrReplaceWith(Value(EntityPropertyNames.Deleted, true)).Values.ToArray());
            var saved = await _timelineService.AddChangesAsync(timeline, writer.Changes.ToArray(), null, null, true, cancellationToken).ConfigureAwait(false);
            return new DeleteTagActivityResult { Timeline = saved, DeletedActivityId = activityId };
        }

        /// <summary>
        /// Cuts the activities the saved one overlaps; the pieces left replace them in the list, so that the later activities of the same save cut those.
        /// </summary>
        private static void CutOverlappedActivities(ChangeWriter writer, List<ActivityReportActivity> activities, TagActivityToSave activity)
        {
            var start = activity.Interval.Start;
            var end = activity.Interval.End;
            foreach (var overlapped in activities.Where(a => a.ActivityId != activity.ActivityId && a.StartTime < end && a.EndTime > start && a.GroupListId.HasValue).ToArray())
            {
                var before = ActivityTimeInterval.CreateValidOrNull(overlapped.StartTime, start);
                var after = ActivityTimeInterval.CreateValidOrNull(end, overlapped.EndTime);
                writer.Add(EntityTypes.Activity, overlapped.ActivityId, overlapped.Values.AddOrReplaceWith(before != null ? before.CreateFieldValue() : Value(EntityPropertyNames.Deleted, true)).Values.ToArray());
                activities.Remove(overlapped);
                if (before != null)
                {
                    activities.Add(Piece(overlapped, overlapped.ActivityId, before));
                }

                if (after != null)
                {
                    var afterPiece = Piece(overlapped, writer.NextEntityId(), after);
                    writer.Add(EntityTypes.Activity, afterPiece.ActivityId, afterPiece.Values.Values.ToArray());
                    activities.Add(afterPiece);
                }
            }
        }

        private static ActivityReportActivity Piece(ActivityReportActivity activity, int activityId, ActivityTimeInterval interval) => new ActivityReportActivity
        {
            ActivityId = activityId,
            StartTime = interval.Start,
            EndTime = interval.End,
            GroupListId = activity.GroupListId,
            Values = activity.Values.AddOrReplaceWith(interval.CreateFieldValue())
        };

        private static string ColorOf(Dictionary<string, GroupColor> groupColors, string tag)
        {
            return groupColors.TryGetValue(tag, out var color) && color.Color != null ? color.Color : RandomColorGenerator.GetRandomColor(tag).ToRgbString();
        }

        private static KeyValuePair<string, object> Value(string name, object value) => new KeyValuePair<string, object>(name, value);

        private async Task<Report> WaitForReportAsync(Timeline timeline, CancellationToken cancellationToken)
        {
            return await _reportService.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), timeline.PublishKey, timeline.GetLastChangeId()?.Sequence ?? 0, TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false)
                   ?? new Report();
        }

        /// <summary>
        /// Collects the changes of one save, with the change and entity ids that follow the timeline's last ones;
        /// the change ids have a random part of their own, so that the changes of two devices never share an id.
        /// </summary>
        private class ChangeWriter
        {
            private readonly Dictionary<(EntityTypes, string), int> _createdByKey = new Dictionary<(EntityTypes, string), int>();
            private RandomSequence _lastChangeId;
            private int _lastEntityId;

            public ChangeWriter(Timeline timeline)
            {
                var lastChangeId = timeline.GetLastChangeId();
                _lastChangeId = lastChangeId == null ? null : new RandomSequence(RandomSequence.CreateNew().Random, lastChangeId.Sequence);
                _lastEntityId = timeline.EntityId;
            }

            public List<Change> Changes { get; } = new List<Change>();

            public int NextEntityId() => ++_lastEntityId;

            public void Add(EntityTypes entityType, int entityId, KeyValuePair<string, object>[] values)
            {
                _lastChangeId = _lastChangeId?.Next() ?? RandomSequence.CreateNew();
                Changes.Add(Change.CreateNew(_lastChangeId, entityType, entityId, EntityValues.CreateNonNullValues(values)));
            }

            /// <summary>The id of the entity with the key: an existing one, else one created with the values.</summary>
            public int EnsureEntity(EntityTypes entityType, IEnumerable<(int Id, string Key)> existing, string key, Func<KeyValuePair<string, object>[]> values)
            {
                var found = existing.Where(e => e.Key == key).Select(e => (int?)e.Id).FirstOrDefault();
                if (found.HasValue)
                {
                    return found.Value;
                }

                if (!_createdByKey.TryGetValue((entityType, key), out var id))
                {
                    id = NextEntityId();
                    _createdByKey[(entityType, key)] = id;
                    Add(entityType, id, values().Append(Value(EntityPropertyNames.Key, key)).ToArray());
                }

                return id;
            }
        }
    }
}

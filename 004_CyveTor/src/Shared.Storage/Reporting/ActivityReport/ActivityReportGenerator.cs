namespace Shared.Storage.Reporting.ActivityReport
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared;
    using Oblatix.CyveTor.Shared.Logging;

    using Shared.Storage.Timelines;
    using Shared.Storage.Timelines.ChangeLogs;

    /// <summary>
    /// Keeps the activity reports of the timelines, each brought up to date in the background after its timeline was saved.
    /// </summary>
    public class ActivityReportGenerator : IDisposable
    {
        private readonly ITimelineService _timelineService;
        private readonly ConcurrentDictionary<string, Report> _reports = new ConcurrentDictionary<string, Report>();
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _generationLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
        private readonly IDisposable _subscription;

        public ActivityReportGenerator(ITimelineService timelineService, IObservable<TimelineSavedEvent> timelineSaved)
        {
            _timelineService = timelineService;
            _subscription = timelineSaved.SafeSubscribe(OnTimelineSaved);
        }

        /// <summary>The report of the timeline published under the key, or null when there is no such timeline.</summary>
        public async Task<Report> GetReportAsync(string publishKey, CancellationToken cancellationToken)
        {
            return _reports.TryGetValue(publishKey, out var report) ? report : await GenerateAsync(publishKey, cancellationToken).ConfigureAwait(false);
        }

        private void OnTimelineSaved(TimelineSavedEvent saved)
        {
            var timeline = saved.TimelineAfterSave ?? saved.TimelineBeforeSave;
            if (saved.TimelineAfterSave == null)
            {
                _reports.TryRemove(timeline.PublishKey, out _);
                return;
            }

            Task.Run(() => GenerateAsync(timeline.PublishKey, CancellationToken.None)).Forget();
        }

        private async Task<Report> GenerateAsync(string publishKey, CancellationToken cancellationToken)
        {
            var generationLock = _generationLocks.GetOrAdd(publishKey, _ => new SemaphoreSlim(1, 1));
            await generationLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                var timeline = (await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false)).FirstOrDefault(t => t.PublishKey == publishKey);
                if (timeline == null)
                {
                    return null;
                }

                var changes = (await _timelineService.GetChangesAsync(timeline.TimelineKey, long.MinValue, long.MaxValue, int.MaxValue, cancellationToken).ConfigureAwait(false)).Changes;
                var report = Build(publishKey, changes);
                _reports[publishKey] = report;
                return report;
            }
            catch (Exception exception)
            {
                ApplicationLog.WriteError(exception);
                throw;
            }
            finally
            {
                generationLock.Release();
            }
        }

        private static Report Build(string publishKey, Change[] changes)
        {
            var report = new Report { PublishKey = publishKey, SubscriptionPosition = changes.LastOrDefault()?.ChangeId.Sequence ?? 0 };
            foreach (var change in changes.GroupBy(c => (c.EntityType, c.EntityId)).Select(g => g.Last()).Where(c => !c.IsDeletion))
            {
                switch (change.EntityType)
                {
                    case EntityTypes.Group:
                        report.Groups[change.EntityId] = ActivityReportEntityTranslator.CreateGroup(change.EntityId, change.NewValues);
                        break;
                    case EntityTypes.GroupList:
                        report.GroupLists[change.EntityId] = ActivityReportEntityTranslator.CreateGroupList(change.EntityId, change.NewValues);
                        break;
                    case EntityTypes.Activity:
                        var activity = ActivityReportEntityTranslator.CreateActivity(change.ChangeId, change.EntityId, change.NewValues);
                        if (activity.StartTime < activity.EndTime)
                        {
                            report.Activities[change.EntityId] = activity;
                        }

                        break;
                }
            }

            foreach (var activity in report.Activities.Values)
            {
                report.Groups.TryGetValue(activity.GroupId, out var group);
                var groupList = activity.GroupListId.HasValue && report.GroupLists.TryGetValue(activity.GroupListId.Value, out var list) ? list : null;
                activity.Key = group?.Key ?? groupList?.Key;
                activity.Name = string.IsNullOrEmpty(activity.Name) ? groupList?.Name ?? group?.Name : activity.Name;
                activity.GroupType = group?.GroupType;
                activity.Color = groupList != null
                    ? Oblatix.CyveTor.Shared.Tags.TagUtil.GetColor(groupList.Color, groupList.GroupIds.Where(report.Groups.ContainsKey).Select(id => report.Groups[id]).ToArray(), g => g.Color, g => g.SkipColor)
                    : group?.Color;
                if (group != null)
                {
                    activity.Other = group.Other.Where(v => !activity.Other.ContainsKey(v.Key)).Concat(activity.Other).ToDictionary(v => v.Key, v => v.Value);
                }
            }

            return report;
        }

        public void Dispose() => _subscription.Dispose();
    }
}

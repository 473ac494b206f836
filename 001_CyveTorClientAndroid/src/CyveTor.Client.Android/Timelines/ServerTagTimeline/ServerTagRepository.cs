/*
 * Saves, deletes and reads tag activities on the server tag timeline, and works out the display
 * color for a tag combination. Every public method first resolves that timeline through the
 * timeline provider and timeline service, and throws ArgumentException when none is found. Saving
 * and deleting hold an update lock on the timeline, requested with a 30 second TimeSpan, while the
 * tag service changes it. Reading needs no lock: it loads the report and activities, attaches
 * group colors, and splits each activity by day.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Tags;
using Oblatix.CyveTor.Shared.Tags.Labels;
using CyveTor.Client.Android.Timelines.Common;
using CyveTor.Client.TagCombinations;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Reporting.ActivityReport.ActivityReader;
using Shared.Storage.Tagging;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.Locking;

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public class ServerTagRepository : IActivityEntityRepository<ServerTagActivity>
    {
        private readonly TimelineLockService _timelineLockService;
        private readonly TagService _tagService;
        private readonly IActivityReportDatabase _reportDatabase;
        private readonly IActivityReader _activityReader;
        private readonly TimelineProvider _timelineProvider;
        private readonly ITimelineService _timelineService;
        private readonly TagCombinationListCache _tagCombinationListCache;

        public ServerTagRepository(TimelineLockService timelineLockService,
            TagService tagService,
            IActivityReportDatabase activityReportDatabase,
            IActivityReader activityReader,
            TimelineProvider timelineProvider,
            ITimelineService timelineService,
            TagCombinationListCache tagCombinationListCache)
        {
            _timelineLockService = timelineLockService;
            _tagService = tagService;
            _reportDatabase = activityReportDatabase;
            _activityReader = activityReader;
            _timelineProvider = timelineProvider;
            _timelineService = timelineService;
            _tagCombinationListCache = tagCombinationListCache;
        }

        /// <summary>
        /// Validates the input, registers the combination with the cached combination list, then
        /// saves one activity under the timeline lock in TagMode.Intelligent. activityId is passed
        /// through unchanged to TagActivityToSave. Returns the result only when activities remain
        /// after the update; otherwise it returns null.
        /// </summary>
        public async Task<SaveTagActivityResult> SaveTagAsync(string tagCombination, string notes,
            DateTimeOffset fromTime, DateTimeOffset toTime, CancellationToken cancellationToken,
            int? activityId = null)
        {
            // A null interval means fromTime and toTime do not form a valid pair, so the method
            // throws before touching the cache or storage.
            var fromToInterval = ActivityTimeInterval.CreateValidOrNull(fromTime, toTime);
            if (fromToInterval == null)
            {
                throw new ArgumentException("Invalid usage: trying to save with invalid time combination on server");
            }
            else if (tagCombination == null || tagCombination.TrimStart(' ').Length == 0)
            {
                // ReSharper disable once LocalizableElement
                throw new ArgumentException("Invalid usage: trying to save without tag combination on server");
            }

            // SingleOrDefault skips registration when the cache has no list, and throws
            // InvalidOperationException when it holds more than one.
            var tagCombinationList = _tagCombinationListCache.TagCombinationLists.SingleOrDefault();
            if (tagCombinationList != null)
            {
                TagCombinationListService.RegisterGroup(tagCombinationList, tagCombination);
            }

            // Example: fromTime at 14:00 on day D and toTime at 09:00 on day D+2 give fromDate D
            // 00:00 and toDate D+3 00:00. Day D+2 is therefore fully inside the save range.
            var fromDate = fromTime.Date;
            var toDate = toTime.Date.AddDays(1);//it's used in sql between so + day angd for it to be included because it starts from day start
            // The lookup uses CancellationToken.None, so the caller's token cannot cancel it. A
            // null provider or timeline entry leads to the throw below.
            var timeline = _timelineProvider?.ServerTagTimeline != null ? await _timelineService.GetTimelineAsync(_timelineProvider.ServerTagTimeline.TimelineKey, CancellationToken.None).ConfigureAwait(false) : null;
            if (timeline == null)
            {
                // ReSharper disable once LocalizableElement
                throw new ArgumentException("Invalid usage: trying to save without timeline on server");
            }

            var tagActivityToSave = new TagActivityToSave(activityId, tagCombination, notes, fromToInterval);
            // The using block disposes the lock even on the early return inside it. Save and
            // delete both go through it, so they are serialized per timeline key.
            using (var timelineLock = await _timelineLockService
                .LockAndGetTimelineForUpdateAsync(timeline.TimelineKey, TimeSpan.FromSeconds(30), cancellationToken).ConfigureAwait(false))
            {
                // Empty dictionaries are passed for the GroupColor map and the string map, so no
                // per-group values are supplied with this save.
                var saveTagActivityResult = await _tagService.SaveAsync(timelineLock.Timeline, new[] { tagActivityToSave }, TagMode.Intelligent,
                        fromDate, toDate, new Dictionary<string, GroupColor>(), new Dictionary<string, string>(), cancellationToken)
                    .ConfigureAwait(false);
                // If ActivitiesAfterUpdate is null, the comparison yields null rather than true,
                // and the method falls through to return null.
                if (saveTagActivityResult.ActivitiesAfterUpdate?.Activities.Any() == true)
                {
                    return saveTagActivityResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Deletes one activity under the timeline lock. Every exception, including a missing
        /// timeline or cancellation, is logged and turned into a null result, so callers must check
        /// for null instead of catching.
        /// </summary>
        public async Task<DeleteTagActivityResult> DeleteTagAsync(int activityId, CancellationToken cancellationToken)
        {
            try
            {
                var timeline =
                    _timelineProvider?.ServerTagTimeline != null
                        ? await _timelineService.GetTimelineAsync(_timelineProvider.ServerTagTimeline.TimelineKey, CancellationToken.None).ConfigureAwait(false)
                        : null;
                if (timeline == null)
                {
                    // ReSharper disable once LocalizableElement
                    throw new ArgumentException("Invalid usage: trying to save without timeline on server");
                }

                using (var timelineLock = await _timelineLockService
                    .LockAndGetTimelineForUpdateAsync(timeline.TimelineKey,
                        TimeSpan.FromSeconds(30), cancellationToken).ConfigureAwait(false))
                {
                    // The report is read with the locked timeline's PublishKey. The delete itself
                    // receives the timeline fetched before the lock was taken.
                    var activityReport = await _reportDatabase.GetReportAsync(timelineLock.Timeline.PublishKey, cancellationToken).ConfigureAwait(false);
                    return await _tagService.DeleteTagActivityAsync(
                        timeline, activityReport, activityId, cancellationToken);
                }
            }
            catch (Exception exception)
            {
                ApplicationLog.WriteError(exception);
                return null;
            }
        }

        /// <summary>
        /// Returns the active activities between the two dates without taking a lock. Times are
        /// converted to the current local offset, colored from their group list, split by day and
        /// sorted by display start.
        /// </summary>
        public async Task<ServerTagActivity[]> GetActivitiesAsync(DateTime fromDate, DateTime toDate,
            CancellationToken cancellationToken)
        {
            // Unlike save and delete, the provider is dereferenced directly here. A null
            // ServerTagTimeline passes a null key to the service.
            var timeline = await _timelineService.GetTimelineAsync(_timelineProvider.ServerTagTimeline?.TimelineKey, CancellationToken.None).ConfigureAwait(false);
            if (timeline == null)
            {
                // ReSharper disable once LocalizableElement
                throw new ArgumentException("Invalid usage: trying to save without timeline on server");
            }

            // When there is no report, an empty ActivityReaderResult is used, so the reader is not
            // called and an empty array is returned.
            var report = await _reportDatabase.EntityReportDatabase.GetReportAsync(timeline.PublishKey, cancellationToken).ConfigureAwait(false);
            // One offset is taken from Clock.Now and applied to every activity. All display times
            // therefore share the current offset, even across an offset change within the range.
            var offset = Clock.Now().Offset;
            var activityReaderResult = report == null
                ? new ActivityReaderResult()
                : await _activityReader.GetActivitiesAsync(timeline, fromDate, toDate, false, CancellationToken.None).ConfigureAwait(false);
            var minSelectedActivityDate = activityReaderResult.Activities.Values
                .Where(it => it.IsActive == true).Min(it => (DateTimeOffset?)it.StartTime.ToOffset(offset));
            var maxSelectedActivityDate = activityReaderResult.Activities.Values
                .Where(it => it.IsActive == true).Max(it => (DateTimeOffset?)it.EndTime.ToOffset(offset));
            // The gap activities act here as a color lookup: each activity takes the color of the
            // view model whose GroupId matches its GroupListId, or null when none matches.
            var gapActivities = CreateGapActivities(activityReaderResult);
            return activityReaderResult.Activities.Values
                .Where(it => it.IsActive == true)
                .Select(it => new ServerTagActivity(it.ActivityId,
                    it.StartTime, it.EndTime, it.StartTime.ToOffset(offset), it.EndTime.ToOffset(offset),
                    it.Name, it.Notes,
                    gapActivities.FirstOrDefault(group => group.GroupId == it.GroupListId)?.Color))
                .SelectMany(ActivityEntityHelper.SplitActivityByDay)
                .OrderBy(it => it.DisplayStartTime)
                .ToArray();
        }

        /// <summary>
        /// Returns the color for a group combination. It uses the stored group list and groups when
        /// they exist, otherwise a color generated from the first single tag, and null when the
        /// combination has no tags.
        /// </summary>
        public async Task<string> GetGroupCombinationColorAsync(string groupCombination, CancellationToken cancellationToken)
        {
            var timeline = await _timelineService.GetTimelineAsync(_timelineProvider.ServerTagTimeline?.TimelineKey, CancellationToken.None).ConfigureAwait(false);
            if (timeline == null)
            {
                // ReSharper disable once LocalizableElement
                throw new ArgumentException("Invalid usage: trying to save without timeline on server");
            }
            // Group lists are requested for this one combination only. SingleOrDefault yields null
            // when none is stored and throws if more than one comes back.
            var reportGroupList = (await _reportDatabase.EntityReportDatabase.GetGroupListsAsync(
                timeline.PublishKey, new[] { groupCombination }, cancellationToken).ConfigureAwait(false))
                .SingleOrDefault();

            var allTags = TagUtil.GetAllSingleTagsInSingleCasingFromTagCombination(groupCombination);
            var reportGroups = await GetGroupsAsync(reportGroupList, allTags, timeline.PublishKey, cancellationToken);
            // Example: a combination that has no stored groups but has tags "a" and "b" gets a
            // generated color based on "a". The result is an RGB string, not a stored group color.
            if (reportGroups == null || !reportGroups.Any())
            {
                return allTags == null || !allTags.Any()
                    ? null
                    : ColorHelper.ToRgbString(RandomColorGenerator.GetRandomColor(allTags.First()));
            }
            // TagUtil.GetColor receives the list's own color, the groups, and selectors for each
            // group's Color and SkipColor.
            return TagUtil.GetColor(
                reportGroupList?.Color, reportGroups, it => it.Color, it => it.SkipColor);
        }

        /// <summary>
        /// With a stored group list, groups are fetched by the list's GroupIds. Without one, the
        /// tag names themselves are used as group keys.
        /// </summary>
        private Task<ReportGroup[]> GetGroupsAsync(ReportGroupList reportGroupList, string[] tagNames,
            string publishKey, CancellationToken cancellationToken)
        {
            return reportGroupList == null
                    //side effect of getting combination from label is getting everything as an individual group
                    ? _reportDatabase.EntityReportDatabase.GetGroupsAsync(publishKey, tagNames, cancellationToken)
                    : _reportDatabase.EntityReportDatabase.GetGroupsAsync(publishKey, reportGroupList.GroupIds, cancellationToken);
        }

        /// <summary>
        /// Builds one view model per group list when the reader returned any group lists, and one
        /// per single group otherwise. Both branches prefix the color with "#".
        /// </summary>
        private DetailsGroupViewModel[] CreateGapActivities(ActivityReaderResult activityReaderResult)
        {
            if (activityReaderResult.GroupLists.Any())
            {
                return activityReaderResult.GroupLists.Values.Select(it => new DetailsGroupViewModel()
                {
                    Key = it.Key,
                    ReportGroupType = it.ReportGroupType,
                    GroupId = it.GroupListId,
                    DisplayName = TagUtil.GetTagCombinationDisplayName(it.Name),
                    IsBillable = TagLabels.IsBillable(it.Name),
                    Color = "#" + TagUtil.GetColor(it.Color, it.GroupIds.Select(groupId => activityReaderResult.Groups[groupId]).ToArray(), 
                        group => group.Color, group => group.SkipColor)
                }).ToArray();
            }
            
            // In this branch DisplayName is the raw group name, and IsBillable keeps its default
            // value.
            return activityReaderResult.Groups.Values.Select(it => new DetailsGroupViewModel()
            {
                Key = it.Key,
                ReportGroupType = it.ReportGroupType,
                GroupId = it.GroupId,
                DisplayName = it.Name,
                Color = $"#{it.Color}"
            }).ToArray();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using Shared.Storage.Tagging;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Xunit;

namespace CyveTor.Tests.Storage
{
    [Collection(nameof(AndroidDevice))]
    public class StorageTests
    {
        [Fact]
        public void TagActivitiesAreSavedWithTheirGroupAndColourCutWhereTheyOverlapAndDeleted()
        {
            using (var app = new StartedApp())
            {
                app.Synchronize();
                var repository = app.Get<ServerTagRepository>();
                var day = new DateTimeOffset(2026, 3, 2, 0, 0, 0, TimeZoneInfo.Local.GetUtcOffset(new DateTime(2026, 3, 2)));
                repository.SaveTagAsync("Design,Website", "first", day.AddHours(9), day.AddHours(11), CancellationToken.None).Wait();
                repository.SaveTagAsync("Support", "second", day.AddHours(10), day.AddHours(12), CancellationToken.None).Wait();

                var activities = repository.GetActivitiesAsync(day.Date, day.Date.AddDays(1), CancellationToken.None).Result;
                Assert.Equal(new[] { ("Design, Website", day.AddHours(9), day.AddHours(10)), ("Support", day.AddHours(10), day.AddHours(12)) },
                    activities.Select(a => (a.DisplayName, a.ActualStartTime, a.ActualEndTime)));
                Assert.Equal(repository.GetGroupCombinationColorAsync("Design,Website", CancellationToken.None).Result, activities[0].Color.TrimStart('#'));
                Assert.Equal("Design,Website", activities[0].Context.TagCombination);

                Assert.NotNull(repository.DeleteTagAsync(activities[0].ActivityId, CancellationToken.None).Result);
                Assert.Equal(new[] { "Support" }, repository.GetActivitiesAsync(day.Date, day.Date.AddDays(1), CancellationToken.None).Result.Select(a => a.DisplayName));

                // Two activities of one save that cut the same one each cut what the other left of it.
                repository.SaveTagAsync("Office", null, day.AddHours(13), day.AddHours(17), CancellationToken.None).Wait();
                var timeline = app.Get<ITimelineService>().GetTimelineAsync(app.Get<TimelineProvider>().ServerTagTimeline.TimelineKey, CancellationToken.None).Result;
                var calls = new[] { 14, 15 }.Select(hour => new TagActivityToSave(null, "Call", null, ActivityTimeInterval.CreateValidOrNull(day.AddHours(hour), day.AddHours(hour + 0.5)))).ToArray();
                app.Get<TagService>().SaveAsync(timeline, calls, TagMode.Intelligent, day.Date, day.Date.AddDays(1), new Dictionary<string, GroupColor>(), new Dictionary<string, string>(), CancellationToken.None).Wait();
                Assert.Equal(new[] { (10.0, 12.0, "Support"), (13, 14, "Office"), (14, 14.5, "Call"), (14.5, 15, "Office"), (15, 15.5, "Call"), (15.5, 17, "Office") },
                    repository.GetActivitiesAsync(day.Date, day.Date.AddDays(1), CancellationToken.None).Result.Select(a => ((a.ActualStartTime - day).TotalHours, (a.ActualEndTime - day).TotalHours, a.DisplayName)));
            }
        }
    }
}

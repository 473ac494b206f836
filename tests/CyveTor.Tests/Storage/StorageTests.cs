using System;
using System.Linq;
using System.Threading;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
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
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Common.EventDatabase.Locations;
using CyveTor.Client.Common.Providers.TimelineSource.Locations.Entities;
using CyveTor.Places.Models;
using Newtonsoft.Json;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Xunit;

namespace CyveTor.Tests.Storage
{
    [Collection(nameof(AndroidDevice))]
    public class StorageTests
    {
        [Fact]
        public void LocationEventsOfEveryTypeAreReadBackInTheirTimeRange()
        {
            using (var app = new StartedApp())
            {
                var database = app.Get<LocationEventDatabase>();
                var from = new DateTime(2026, 3, 1, 8, 0, 0, DateTimeKind.Utc);
                database.WriteEventAsync(new PositionDetectionEvent(from.AddMinutes(-1), new GeoPoint(48.2, 16.3), 10), CancellationToken.None).Wait();
                database.WriteEventAsync(new TrackingStartedEvent(from, 102, 120000), CancellationToken.None).Wait();
                database.WriteEventAsync(new PositionDetectionEvent(from.AddMinutes(1), new GeoPoint(48.21, 16.31), 12.5f), CancellationToken.None).Wait();
                database.WriteEventAsync(new ActivityDetectionEvent(from.AddMinutes(2), new[] { Tuple.Create("Walking", 70), Tuple.Create("Still", 20) }), CancellationToken.None).Wait();
                database.WriteEventAsync(new PositionDetectionUnavailableEvent(from.AddMinutes(3)), CancellationToken.None).Wait();
                database.WriteEventAsync(new PositionDetectionEvent(from.AddMinutes(4), new GeoPoint(48.22, 16.32), 10), CancellationToken.None).Wait();

                var events = database.GetEventsAsync(from, from.AddMinutes(3), CancellationToken.None).Result;

                Assert.Equal(new[] { typeof(TrackingStartedEvent), typeof(PositionDetectionEvent), typeof(ActivityDetectionEvent), typeof(PositionDetectionUnavailableEvent) }, events.Select(e => e.GetType()));
                var position = (PositionDetectionEvent)events[1];
                Assert.Equal((48.21, 16.31, 12.5f, from.AddMinutes(1)), (position.Location.Lat, position.Location.Lon, position.Accuracy, position.UtcTimestamp));
                Assert.Equal(new[] { (ActivityType.Walking, 70), (ActivityType.Still, 20) }, ((ActivityDetectionEvent)events[2]).ProbableActivities.Select(a => (a.ActivityType, a.Value)));
                Assert.Equal((102, 120000L), (((TrackingStartedEvent)events[0]).Priority, ((TrackingStartedEvent)events[0]).Interval));
            }
        }

        [Fact]
        public void ADocumentIsSavedReloadedAndDeleted()
        {
            using (var app = new StartedApp())
            {
                var database = app.Get<StopwatchDatabase>();
                var start = new DateTimeOffset(2026, 3, 1, 9, 30, 0, TimeSpan.FromHours(1));
                database.SaveContextAsync(new StopwatchInstance(new StopwatchContext("Work,Docs", "notes", start), "#112233"), CancellationToken.None).Wait();

                var reloaded = database.GetCurrentContextAsync(CancellationToken.None).Result;
                Assert.Equal(("Work,Docs", "notes", start, "#112233"), (reloaded.Context.TagCombination, reloaded.Context.Notes, reloaded.Context.StartTime, reloaded.Color));

                database.ClearContextAsync(CancellationToken.None).Wait();
                Assert.Null(database.GetCurrentContextAsync(CancellationToken.None).Result);
            }
        }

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

        [Fact]
        public void AReportIsHandedOutOnlyOnceItHasCaughtUpWithTheLastChange()
        {
            using (var app = new StartedApp())
            {
                app.Synchronize();
                var timeline = app.Get<ITimelineService>().GetTimelineAsync(app.Get<TimelineProvider>().ServerTagTimeline.TimelineKey, CancellationToken.None).Result;
                var next = (timeline.GetLastChangeId()?.Sequence ?? 0) + 1;
                var reports = app.Get<ReportService>();

                Assert.Null(reports.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), timeline.PublishKey, next, TimeSpan.FromMilliseconds(300), CancellationToken.None).Result);

                var waiting = reports.WaitForReportAsync(ReportNames.Get<ActivityReportGenerator>(), timeline.PublishKey, next, TimeSpan.FromSeconds(10), CancellationToken.None);
                app.Get<ServerTagRepository>().SaveTagAsync("Meeting", null, DateTimeOffset.Now.AddHours(-2), DateTimeOffset.Now.AddHours(-1), CancellationToken.None).Wait();
                Assert.True(waiting.Result.SubscriptionPosition >= next);
            }
        }

        [Fact]
        public void APlaceBoundaryAndAMovementComeBackFromTheirStoredValues()
        {
            var boundaries = LatLngBoundaries.Create(
                new LatLngGeometry[] { LatLngPointGeometry.Create(new LatLngPoint(48.2, 16.3)), LatLngRectangleGeometry.Create(new LatLngPoint(48.21, 16.31), new LatLngPoint(48.19, 16.29)) },
                LatLngPointGeometry.Create(new LatLngPoint(48.2, 16.3)));
            var movement = new LatLngMovement(new LatLngPoint(48.2, 16.3), new LatLngPoint(48.25, 16.35));
            var stored = JsonConvert.SerializeObject(EntityValues.CreateNonNullValues(boundaries.CreateFieldValue(), movement.CreateFieldValue()).Values);

            var values = new EntityValues(JsonConvert.DeserializeObject<Dictionary<string, object>>(stored));
            var place = LatLngBoundaries.Create(values);

            Assert.Equal(new LatLngPoint(48.2, 16.3), place.DisplayPoint);
            var rectangle = Assert.Single(place.Boundaries.OfType<LatLngRectangleGeometry>());
            Assert.Equal((new LatLngPoint(48.21, 16.31), new LatLngPoint(48.19, 16.29)), (rectangle.NorthEast, rectangle.SouthWest));
            Assert.Equal(movement, LatLngMovement.Create(values));
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Gms.Location;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Common.EventDatabase.Locations;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Timelines;
using CyveTor.Places.Models;
using Oblatix.CyveTor.Shared.AppSettings;
using Xunit;

namespace CyveTor.Tests.Client
{
    [Collection(nameof(AndroidDevice))]
    public class LocationTests
    {
        private static readonly DateTime Morning = DateTime.UtcNow.Date.AddDays(-1).AddHours(8);

        private static StartedApp StartTracking()
        {
            var serverData = Path.Combine(Path.GetTempPath(), "cyvetor-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(serverData);
            File.WriteAllText(Path.Combine(serverData, "places.json"),
                "[{ \"name\": \"Cafe Central\", \"vicinity\": \"Herrengasse 14\", \"lat\": 48.2104, \"lng\": 16.3656, \"types\": [\"cafe\", \"point_of_interest\"] }," +
                " { \"name\": \"Herrengasse\", \"vicinity\": \"Vienna\", \"lat\": 48.2105, \"lng\": 16.3658, \"types\": [\"route\"] }]");
            var app = new StartedApp(serverDataFolder: serverData);
            app.Synchronize();
            app.Run("grant android.permission.ACCESS_FINE_LOCATION");
            app.Run("grant android.permission.ACCESS_COARSE_LOCATION");
            app.Run("grant android.permission.ACTIVITY_RECOGNITION");
            app.Run("tracking locations on");
            app.Run("idle");
            StartedApp.WaitFor(() => FusedLocationProviderClient.Requests.Any() && ActivityRecognitionClient.Requests.Any());
            return app;
        }

        private static void Deliver(StartedApp app, params string[] commands)
        {
            foreach (var command in commands)
            {
                var parts = command.Split(' ');
                var time = Morning.AddMinutes(int.Parse(parts[1])).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                Assert.Contains("delivered to 1", app.Run(parts[0] == "at" ? $"location {parts[2]} {parts[3]} 15 {time}" : $"activity {time} {string.Join(" ", parts.Skip(2))}"));
            }
        }

        private static LocationHistoryActivity[] History(StartedApp app)
        {
            var day = Morning.ToLocalTime().Date;
            return app.Get<LocationsRepository>().GetActivitiesAsync(day, day.AddDays(1), CancellationToken.None).Result;
        }

        [Fact]
        public void AMorningOfFixesBecomesPlacesAndAWalkWithSuggestionsAndARenamedPlaceKeepsItsName()
        {
            using (var app = StartTracking())
            {
                Deliver(app, "at 0 48.2000 16.3500", "activity 5 still=90", "at 20 48.2001 16.3501", "at 40 48.2000 16.3500", "activity 45 still=95",
                    "at 60 48.2001 16.3500", "activity 62 walking=80 on_foot=10", "at 65 48.2030 16.3550", "at 70 48.2060 16.3600", "at 75 48.2090 16.3620",
                    "activity 77 walking=85", "at 80 48.2104 16.3656", "activity 82 still=90", "at 100 48.2104 16.3657", "at 120 48.2105 16.3656",
                    "activity 125 still=90", "at 150 48.2104 16.3656");
                var events = app.Get<LocationEventDatabase>().GetEventsAsync(Morning, DateTime.UtcNow, CancellationToken.None).Result;
                Assert.Equal(new[] { ActivityType.Walking, ActivityType.Walking }, events.OfType<ActivityDetectionEvent>().ElementAt(2).ProbableActivities.Select(a => a.ActivityType));
                Assert.Single(events.OfType<TrackingStartedEvent>());

                app.Synchronize();
                var history = History(app);
                Assert.Equal(new[] { "g:lat-lng", "g:speed", "g:lat-lng" }, history.Select(a => a.ActivityType));
                Assert.Equal("Walking", history[1].DisplayName);
                StartedApp.WaitFor(() => History(app)[2].LocationSuggestion?.Name == "Cafe Central");
                Assert.Null(History(app)[0].LocationSuggestion);

                app.Get<LocationsRepository>().UpdatePlaceAsync(history[0].GroupId, "Home", null, false, null, CancellationToken.None).Wait();
                Deliver(app, "at 155 48.2060 16.3600", "activity 156 walking=80", "at 170 48.2001 16.3500", "activity 172 still=90", "at 190 48.2000 16.3501",
                    "activity 192 still=90", "at 220 48.2001 16.3501", "activity 222 still=90");
                app.Synchronize();
                var home = History(app).Last();
                Assert.Equal((history[0].GroupId, "Home"), (home.GroupId, home.DisplayName));

                Assert.Contains("delivered to 1", app.Run("unavailable"));
                Assert.Single(app.Get<LocationEventDatabase>().GetEventsAsync(Morning, DateTime.UtcNow, CancellationToken.None).Result.OfType<PositionDetectionUnavailableEvent>());
            }
        }

        [Fact]
        public void SwitchingLocationTrackingOffTakesBackWhatSwitchingOnAdded()
        {
            using (var app = StartTracking())
            {
                Assert.Single(FusedLocationProviderClient.Requests);
                Assert.Single(ActivityRecognitionClient.Requests);

                app.Run("tracking locations off");
                app.Run("idle");
                var settings = app.Get<GlobalAppSettings>().GetSnapshot();
                Assert.DoesNotContain(LocalStoreTimeline.Create("CyveTor/Locations"), settings.GetLocalStoreTimelines());
                Assert.DoesNotContain(new SettingsServerTimeline("CyveTor/Locations", TimelineHome.Device), settings.GetServer().Timelines);
                StartedApp.WaitFor(() => app.Get<TimelineProvider>().LocationsTimeline == null);
                StartedApp.WaitFor(() => !FusedLocationProviderClient.Requests.Any() && !ActivityRecognitionClient.Requests.Any());
            }
        }
    }
}

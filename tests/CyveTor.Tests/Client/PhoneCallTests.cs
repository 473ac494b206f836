using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Provider;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.ServerCommunication.V3.Resources;
using CyveTor.Client.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Xunit;

namespace CyveTor.Tests.Client
{
    [Collection(nameof(AndroidDevice))]
    public class PhoneCallTests
    {
        private static readonly DateTime Morning = DateTime.UtcNow.Date.AddDays(-1).AddHours(9);

        private static string At(int minutes) => Morning.AddMinutes(minutes).ToString("yyyy-MM-ddTHH:mm:ssZ");

        private static CallHistoryActivity[] History(StartedApp app)
        {
            var day = Morning.ToLocalTime().Date;
            return app.Get<CallsRepository>().GetActivitiesAsync(day, day.AddDays(1), CancellationToken.None).Result;
        }

        [Fact]
        public void CallsFromThePluginBecomeThePhoneCallsTimelineWithNumbersContactsAndTypes()
        {
            using (var app = new StartedApp())
            {
                app.Synchronize();
                app.Run("grant android.permission.READ_PHONE_STATE");
                app.Run("contact +43111222 \"Anna Berger\"");
                app.Run($"call +43111222 incoming {At(0)} 120");
                app.Run($"call +43999888 outgoing {At(30)} 300 \"Max Mustermann\"");
                app.Run($"call +43555666 missed {At(45)} 0");
                app.Run("tracking calls on");
                app.Run("idle");
                Assert.Contains(app.Get<TimelineProvider>().PhoneCallsTimeline.TimelineKey, app.Server.TimelineKeys());

                app.Synchronize();
                Assert.Empty(History(app));
                Assert.NotEmpty(app.Log("PluginNotInstalledException"));

                app.Run("plugin");
                app.Synchronize();
                app.Run($"call +43111222 outgoing {At(60)} 60");
                app.Synchronize();
                var calls = History(app).Select(c => (c.CallType, c.Number, c.ContactName, c.GroupId)).ToArray();
                Assert.Equal(new[] { CallType.Incoming, CallType.Outgoing, CallType.Outgoing }, calls.Select(c => c.CallType));
                Assert.Equal(new[] { ("+43111222", "Anna Berger"), ("+43999888", "Max Mustermann"), ("+43111222", "Anna Berger") }, calls.Select(c => (c.Number, c.ContactName)));
                Assert.Equal(calls[0].GroupId, calls[2].GroupId);

                app.Host.Stop();
                app.Host.Start();
                Assert.DoesNotContain(app.Get<GlobalAppSettings>().GetSnapshot().GetLocalStoreTimelines(), t => t.SchemaName == "CyveTor/PhoneCalls");
            }
        }

        [Fact]
        public void ALegacyPhoneCallsTimelineOnTheServerIsMovedIntoANewLocalTimelineAndDeletedThere()
        {
            using (var app = new StartedApp())
            {
                app.Synchronize();
                var environmentId = app.Get<IDeviceInfoReader>().GetDeviceInfoAsync(CancellationToken.None).Result.EnvironmentId;
                using (var client = app.Get<ServerHttpClientFactory>().CreateHttpClient(app.Server.Url, null, null))
                {
                    client.CreateTimelineAsync(new V3TimelineResource { TimelineKey = "legacy-calls", UpdateProtocol = "Legacy", Schema = new V3SchemaResource { Name = "CyveTor/PhoneCalls" }, HomeEnvironment = new V3EnvironmentResource { EnvironmentId = environmentId } }, CancellationToken.None).Wait();
                    client.PushChangesAsync("legacy-calls", new[]
                    {
                        new V3ChangeResource { ChangeId = "old:1", EntityType = 1, EntityId = 1, Values = new Dictionary<string, object> { { "GroupKey", "+43777000" }, { "Name", "Old Friend (+43777000)" } } },
                        new V3ChangeResource { ChangeId = "old:2", EntityType = 3, EntityId = 2, Values = new Dictionary<string, object> { { "Name", "Incoming Old Friend (+43777000)" }, { "GroupId", 1 }, { "ActivityTime", new[] { new DateTimeOffset(Morning), new DateTimeOffset(Morning.AddMinutes(10)) } } } }
                    }, CancellationToken.None).Wait();
                }

                app.Run("grant android.permission.READ_PHONE_STATE");
                app.Run("tracking calls on");
                app.Run("idle");

                var local = app.Get<TimelineProvider>().PhoneCallsTimeline.TimelineKey;
                Assert.Equal((CallType.Incoming, "+43777000", "Old Friend"), History(app).Select(c => (c.CallType, c.Number, c.ContactName)).Single());
                Assert.DoesNotContain("legacy-calls", app.Server.TimelineKeys());
                Assert.Equal(new[] { "Old Friend (+43777000)", "Incoming Old Friend (+43777000)" }, app.Server.GetChanges(local).Select(c => (string)c["Values"]["Name"]));
                Assert.Null(app.Get<GlobalAppSettings>().GetSnapshot().Get<string>(nameof(GlobalAppSettingsModel.LegacyCallsTimelineKey)));
            }
        }
    }
}

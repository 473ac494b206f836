using System;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidX.Work;
using CyveTor.Client.Android.Notifications.ApplicationNotifications;
using CyveTor.Client.Android.Notifications.ApplicationNotifications.Events;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.HttpRequestSending;
using CyveTor.Client.TagCombinations;
using CyveTor.StandIn.Server;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Xunit;

namespace CyveTor.Tests.Client
{
    [Collection(nameof(AndroidDevice))]
    public class SynchronizationTests
    {
        [Fact]
        public void TagActivitiesClientStateAndTagCombinationsGoThroughTheServerToASecondDevice()
        {
            using (var server = new StandInServer(0, null, null))
            {
                server.Start();
                var start = DateTimeOffset.Now.Date.AddHours(9);
                string firstDevice, firstFolder, secondFolder;
                using (var first = new StartedApp(server))
                {
                    first.Synchronize();
                    Assert.NotNull(first.Get<ServerTagRepository>().SaveTagAsync("Design,Website", "mockups", start, start.AddHours(1), CancellationToken.None).Result);
                    first.Run("broadcast com.oblatix.cyvetor.startStopwatch TagCombination=Review");
                    StartedApp.WaitFor(() => first.Get<StopwatchState>().CurrentStopwatchInstance != null);
                    first.Synchronize();
                    firstDevice = first.Get<IDeviceInfoReader>().GetDeviceInfoAsync(CancellationToken.None).Result.EnvironmentId;
                    first.Run("network none");
                    Assert.NotNull(first.Get<ServerTagRepository>().SaveTagAsync("Travel,Train", null, start.AddHours(2), start.AddHours(3), CancellationToken.None).Result);
                    firstFolder = first.DataFolder;
                }

                Assert.Equal(new[] { "Review" }, server.ClientStates[firstDevice]["StopwatchState"]["Tags"].ToObject<string[]>());

                using (var second = new StartedApp(server))
                {
                    second.Synchronize();
                    var activities = second.Get<ServerTagRepository>().GetActivitiesAsync(start.Date, start.Date.AddDays(1), CancellationToken.None).Result;
                    Assert.Contains(activities, a => a.DisplayName == "Design, Website" && a.Notes == "mockups" && a.ActualStartTime == start);
                    second.Synchronize();
                    StartedApp.WaitFor(() => second.Get<TagCombinationListCache>().TagCombinationLists.SelectMany(l => l.TagCombinations).Any(c => c.Tags.SequenceEqual(new[] { "Design", "Website" })));
                    Assert.NotNull(second.Get<ServerTagRepository>().SaveTagAsync("Review,Code", null, start.AddHours(4), start.AddHours(5), CancellationToken.None).Result);
                    second.Synchronize();
                    secondFolder = second.DataFolder;
                }

                // Each device made a change before either synchronized it: both reach the server and both devices.
                foreach (var folder in new[] { firstFolder, secondFolder })
                {
                    using (var device = new StartedApp(server, dataFolder: folder))
                    {
                        device.Synchronize();
                        var names = device.Get<ServerTagRepository>().GetActivitiesAsync(start.Date, start.Date.AddDays(1), CancellationToken.None).Result.Select(a => a.DisplayName);
                        Assert.Equal(new[] { "Design, Website", "Travel, Train", "Review, Code" }, names);
                    }
                }
            }
        }

        [Fact]
        public void AFailedSynchronizationIsNotifiedWithTheServersHelpOrInGeneral()
        {
            var serverData = Path.Combine(Path.GetTempPath(), "cyvetor-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(serverData);
            File.WriteAllText(Path.Combine(serverData, "errorcodes.json"), "{ \"AuthenticationRequired\": { \"Message\": \"Sign in again.\", \"HelpUrl\": \"http://127.0.0.1/help\" } }");
            using (var app = new StartedApp(serverDataFolder: serverData, token: "secret"))
            {
                var messages = new System.Collections.Generic.List<NotificationMessage>();
                app.Get<IObservable<NotificationMessagePublishedEvent>>().Subscribe(e => messages.Add(e.Notification));

                app.Synchronize();
                Assert.Contains(messages, m => m.Text == "Sign in again." && m.MessageAction.DisplayName == "Get help");

                app.Server.Dispose();
                messages.Clear();
                app.Synchronize();
                Assert.Contains(messages, m => m.Text == "An error occurred during synchronization." && m.MessageAction == null);
            }
        }

        [Fact]
        public void ConditionsFollowTheMonitorsAndHoldBackRequestsAndWork()
        {
            using (var app = new StartedApp())
            {
                var conditions = app.Get<ConditionManager>();
                var restrictions = app.Get<IHttpRequestRestrictionHandler>();
                var work = WorkManager.Instance.Enqueued[SynchronizationJobWorker.WorkName];
                Assert.Equal((TimeSpan.FromHours(1), NetworkType.Connected), (work.RepeatInterval, work.Constraints.RequiredNetworkType));

                app.Run("network none");
                StartedApp.WaitFor(() => !conditions.ConditionsSatisfied(SynchronizationCondition.IsOnline));
                Assert.Throws<HttpRequestRestrictionException>(() => restrictions.AssertRestrictions());
                Assert.Contains("constraints not met", app.Run("work"));

                app.Run("network data");
                StartedApp.WaitFor(() => conditions.ConditionsSatisfied(SynchronizationCondition.IsOnline));
                Assert.False(conditions.ConditionsSatisfied(SynchronizationCondition.HasPower));
                restrictions.AssertRestrictions();
                Assert.True(conditions.ConditionsSatisfied(ConditionType.IsConnected));
                using (var updater = app.Get<GlobalAppSettings>().GetUpdaterAsync(CancellationToken.None).Result)
                {
                    updater.Update(AppSettingsNames.SynchronizeTimelineOnlyWhenOnPower, true);
                    updater.CommitAsync(CancellationToken.None).Wait();
                }
                Assert.False(conditions.ConditionsSatisfied(ConditionType.IsConnected));

                app.Run("screen off");
                StartedApp.WaitFor(() => !conditions.ConditionsSatisfied(ConditionType.SynchronizeInLoop));
                app.Run("screen unlock");
                StartedApp.WaitFor(() => conditions.ConditionsSatisfied(ConditionType.SynchronizeInLoop));
            }
        }

        [Fact]
        public void MergedRequestsJoinTheirOperationsAndKeepTheWidestSequence()
        {
            var request = new SynchronizationRequest(SynchronizationRequestOperation.ReloadTags, new PendingOperationArguments("timeline", 5));

            request.QueueNewRequest(new SynchronizationRequest(SynchronizationRequestOperation.ReloadClientState, new PendingOperationArguments("timeline", 9)));
            Assert.Equal((SynchronizationRequestOperation.ReloadTags | SynchronizationRequestOperation.ReloadClientState, 9), (request.Operations, request.Arguments.LastSequence));

            request.QueueNewRequest(new SynchronizationRequest(SynchronizationRequestOperation.Empty, new PendingOperationArguments("timeline", null)));
            Assert.Null(request.Arguments.LastSequence);

            request.QueueNewRequest(new SynchronizationRequest(SynchronizationRequestOperation.RunSynchronization, new PendingOperationArguments("other", 1)));
            Assert.Equal(("other", 1), (request.Arguments.TimelinePublishKey, request.Arguments.LastSequence));
        }
    }
}

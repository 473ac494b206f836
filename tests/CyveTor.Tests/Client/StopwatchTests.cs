using System.Linq;
using System.Threading;
using Android.App;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Shared.Android.ServiceLocator;
using Xunit;

namespace CyveTor.Tests.Client
{
    [Collection(nameof(AndroidDevice))]
    public class StopwatchTests
    {
        private static ServerTagActivity[] DayActivities(StartedApp app, System.DateTimeOffset day) =>
            app.Get<ServerTagRepository>().GetActivitiesAsync(day.LocalDateTime.Date, day.LocalDateTime.Date.AddDays(1), CancellationToken.None).Result;

        [Fact]
        public void StopwatchStartedByIntentIsKeptAcrossARestartAndBecomesATagActivityWhenStopped()
        {
            using (var app = new StartedApp())
            {
                Assert.NotNull(ServiceLocator.Current.GetInstance<ServerTagRepository>());
                app.Synchronize();

                app.Run("broadcast com.oblatix.cyvetor.startStopwatch TagCombination=Work,ProjectX Notes=review");
                StartedApp.WaitFor(() => NotificationManager.Shown.TryGetValue(1, out var shown) && shown.Text == "Work, ProjectX");
                var start = app.Get<StopwatchState>().CurrentStopwatchInstance.Context.StartTime;

                app.Host.Stop();
                app.Host.Start();
                StartedApp.WaitFor(() => app.Get<StopwatchState>().CurrentStopwatchInstance?.Context.StartTime == start);

                app.Run("broadcast com.oblatix.cyvetor.stopStopwatch");
                StartedApp.WaitFor(() => app.Get<StopwatchState>().CurrentStopwatchInstance == null && !NotificationManager.Shown.ContainsKey(1));
                StartedApp.WaitFor(() => DayActivities(app, start).Any(a => a.DisplayName == "Work, ProjectX" && a.Notes == "review" && a.ActualStartTime == start));
                Assert.Null(app.Get<StopwatchDatabase>().GetCurrentContextAsync(CancellationToken.None).Result);
            }
        }

        [Fact]
        public void StartingAnotherStopwatchEndsTheRunningOneAndAnIntentWithoutTagsIsIgnored()
        {
            using (var app = new StartedApp())
            {
                app.Synchronize();
                app.Run("broadcast com.oblatix.cyvetor.startStopwatch TagCombination=Meeting");
                StartedApp.WaitFor(() => app.Get<StopwatchState>().CurrentStopwatchInstance != null);
                var first = app.Get<StopwatchState>().CurrentStopwatchInstance.Context;
                Thread.Sleep(1100);

                app.Run("broadcast com.oblatix.cyvetor.startStopwatch Notes=nothing");
                Thread.Sleep(300);
                Assert.Same(first, app.Get<StopwatchState>().CurrentStopwatchInstance.Context);

                app.Run("broadcast com.oblatix.cyvetor.startStopwatch TagCombination=Support Notes=call");
                StartedApp.WaitFor(() => app.Get<StopwatchState>().CurrentStopwatchInstance?.Context.TagCombination == "Support");
                var second = app.Get<StopwatchState>().CurrentStopwatchInstance.Context.StartTime;
                StartedApp.WaitFor(() => DayActivities(app, second).Any(a => a.DisplayName == "Meeting" && a.ActualStartTime == first.StartTime && a.ActualEndTime == second));

                app.Run("edit \"Support,Client A\" escalation");
                var edited = app.Get<StopwatchState>().CurrentStopwatchInstance;
                Assert.Equal(("Support,Client A", "escalation", second), (edited.Context.TagCombination, edited.Context.Notes, edited.Context.StartTime));
                Assert.Equal(app.Get<ServerTagRepository>().GetGroupCombinationColorAsync("Support,Client A", CancellationToken.None).Result, edited.Color);

                app.Run("edit \" \" escalation");
                Assert.Same(edited, app.Get<StopwatchState>().CurrentStopwatchInstance);

                // A stop whose activity can't be saved (no tags) keeps the stopwatch running and stored, to be stopped once it has tags.
                app.Run("broadcast com.oblatix.cyvetor.startStopwatch \"TagCombination= \"");
                StartedApp.WaitFor(() => app.Get<StopwatchState>().CurrentStopwatchInstance?.Context.TagCombination == " ");
                var untagged = app.Get<StopwatchState>().CurrentStopwatchInstance.Context.StartTime;
                app.Run("broadcast com.oblatix.cyvetor.stopStopwatch");
                StartedApp.WaitFor(() => app.Log("without tag combination").Any());
                Assert.Equal(untagged, app.Get<StopwatchState>().CurrentStopwatchInstance?.Context.StartTime);
                Assert.Equal(untagged, app.Get<StopwatchDatabase>().GetCurrentContextAsync(CancellationToken.None).Result?.Context.StartTime);
                app.Run("edit Retro");
                app.Run("broadcast com.oblatix.cyvetor.stopStopwatch");
                StartedApp.WaitFor(() => DayActivities(app, untagged).Any(a => a.DisplayName == "Retro" && a.ActualStartTime == untagged));
            }
        }
    }
}

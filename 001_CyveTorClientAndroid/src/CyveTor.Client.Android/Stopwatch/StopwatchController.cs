/*
 * Keeps at most one running stopwatch in memory, persists it, and turns it into a saved tag
 * activity when it stops. Initialize restores a persisted stopwatch on startup,
 * StartStopwatchAsync ends any other running stopwatch before starting the new one, and
 * StopStopwatchAsync ends it through DoCyveTorImportAsync. That import waits for the activity
 * report, saves the tag, clears the persisted context and notifies the day-activity and scroll
 * observers. The running instance lives in stopwatchState, and every start or stop is pushed to
 * subscribers of Observe. While Initialize, Start or Stop is in progress, other calls to those
 * three return at once without doing anything.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Tags;
using CyveTor.Client.Android.Stopwatch.Events;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Android.Timelines;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using Shared.Storage.Reporting;
using Shared.Storage.Reporting.ActivityReport;
using Shared.Storage.Tagging;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Android.Stopwatch
{
    public class StopwatchController
    {
        private readonly System.IObserver<DayActivitiesChanged<ServerTagActivity>> dayActivitiesChangedObserver;
        private readonly System.IObserver<ScrollToPositionRequest> scrollToPositionRequestObserver;
        /// <summary>
        /// Subscribers obtained from Observe receive started and ended events synchronously on the
        /// thread that calls OnNext.
        /// </summary>
        private readonly System.Reactive.Subjects.Subject<IStopwatchSubjectEvent> broadcaster = new System.Reactive.Subjects.Subject<IStopwatchSubjectEvent>();
        private readonly StopwatchDatabase stopwatchDatabase;
        private readonly StopwatchState stopwatchState;
        private readonly ServerTagRepository serverTagRepository;
        private readonly ReportService reportService;
        private readonly TimelineProvider timelineProvider;
        private readonly ITimelineService timelineService;
        private readonly TimelineSynchronizationScheduler synchronizationScheduler;

        /// <summary>
        /// Guard shared by Initialize, StartStopwatchAsync and StopStopwatchAsync;
        /// EditStopwatchAsync does not check it.
        /// </summary>
        private bool isReloading;

        public bool IsRunning => this.stopwatchState.CurrentStopwatchInstance != null;

        public System.IObservable<IStopwatchSubjectEvent> Observe()
        {
            return this.broadcaster;
        }

        public StopwatchController(
            StopwatchDatabase stopwatchDatabase,
            StopwatchState stopwatchState,
            ServerTagRepository serverTagRepository,
            ReportService reportService,
            TimelineProvider timelineProvider,
            ITimelineService timelineService,
            TimelineSynchronizationScheduler timelineSynchronizationScheduler,
            System.IObserver<DayActivitiesChanged<ServerTagActivity>> dayActivitiesChangedObserver,
            System.IObserver<ScrollToPositionRequest> scrollToPositionRequestObserver)
        {
            this.stopwatchDatabase = stopwatchDatabase;
            this.stopwatchState = stopwatchState;
            this.serverTagRepository = serverTagRepository;
            this.reportService = reportService;
            this.timelineProvider = timelineProvider;
            this.timelineService = timelineService;
            this.synchronizationScheduler = timelineSynchronizationScheduler;
            this.dayActivitiesChangedObserver = dayActivitiesChangedObserver;
            this.scrollToPositionRequestObserver = scrollToPositionRequestObserver;
        }

        /// <summary>
        /// Restores a stopwatch left in the database, for example after the app restarts, and
        /// announces it as started with a freshly looked-up group color.
        /// </summary>
        public async Task Initialize(CancellationToken cancellationToken)
        {
            if (this.isReloading)
            {
                return;
            }
            // Set before the first await, so a second call made while the database read is pending
            // sees the flag and returns.
            this.isReloading = true;

            try
            {
                var currentContext = await this.stopwatchDatabase.GetCurrentContextAsync(cancellationToken).ConfigureAwait(false);
                if (currentContext != null)
                {
                    this.stopwatchState.UpdateRunningStopwatch(currentContext);

                    var color = await this.serverTagRepository.GetGroupCombinationColorAsync(currentContext.Context.TagCombination, CancellationToken.None).ConfigureAwait(false);
                    var started = currentContext.Start(color);
                    this.broadcaster.OnNext(started);
                }
            }
            catch (Exception e)
            {
                ApplicationLog.WriteError(e);
                // Rethrown after logging; the finally block still clears the flag so later calls
                // are not blocked.
                throw;
            }
            finally
            {
                this.isReloading = false;
            }
        }

        public async Task StartStopwatchAsync(StopwatchContext stopwatchResource, string color)
        {
            if (this.isReloading)
            {
                return;
            }
            this.isReloading = true;

            try
            {
                await this.CreateStopwatchAsync(stopwatchResource, color);
            }
            catch (Exception e)
            {
                ApplicationLog.WriteError(e);
                throw;
            }
            finally
            {
                this.isReloading = false;
            }
        }

        /// <summary>
        /// Starting a context that is already running is a no-op. Starting a different context
        /// first stops the old one at the new start time. Example: a stopwatch running since 9:00
        /// is saved as 9:00–10:30 when a new one starts at 10:30.
        /// </summary>
        private async Task CreateStopwatchAsync(StopwatchContext stopwatchContext, string color)
        {
            var startTime = stopwatchContext.StartTime;
            var currentStopwatchInstance = this.stopwatchState.CurrentStopwatchInstance;

            if (currentStopwatchInstance != null)
            {
                // An equal context means this stopwatch is already running, so nothing is saved or
                // broadcast.
                if (currentStopwatchInstance.Context.Equals(stopwatchContext))
                {
                    ApplicationLog.WriteDebug($"Uncomitted stopwatch in storage has different start. Moving on as if nothing has been started", new object[0]);
                    return;
                }
                await EndStopwatchAsync(startTime).ConfigureAwait(false);
            }

            var stopwatchInstance = new StopwatchInstance(stopwatchContext, color);
            // State is updated before the event, so subscribers that read IsRunning see true. The
            // database save comes last, after subscribers were notified.
            this.stopwatchState.UpdateRunningStopwatch(stopwatchInstance);

            var stopwatchStarted = stopwatchInstance.Start(color);
            this.broadcaster.OnNext(stopwatchStarted);
            await this.stopwatchDatabase.SaveContextAsync(stopwatchInstance, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task StopStopwatchAsync(System.DateTimeOffset endTime)
        {
            if (this.isReloading)
            {
                return;
            }
            this.isReloading = true;

            try
            {
                await EndStopwatchAsync(endTime);
            }
            catch (Exception e)
            {
                ApplicationLog.WriteError(e);
                throw;
            }
            finally
            {
                this.isReloading = false;
            }
        }

        /// <summary>
        /// Does nothing when no stopwatch is running. The import runs before the state is cleared
        /// and the ended event is sent, so if the import throws, the instance stays current and no
        /// ended event is emitted.
        /// </summary>
        private async Task EndStopwatchAsync(System.DateTimeOffset endTime)
        {
            var currentStopwatchInstance = this.stopwatchState.CurrentStopwatchInstance;

            if (currentStopwatchInstance == null)
            {
                return;
            }

            // The ended event keeps the color the running instance was started with.
            var stopwatchEnded = currentStopwatchInstance.Stop(endTime, currentStopwatchInstance.Color);

            await DoCyveTorImportAsync(stopwatchEnded.Context, stopwatchEnded.EndTime, CancellationToken.None).ConfigureAwait(false);
            this.stopwatchState.UpdateRunningStopwatch(null);
            this.broadcaster.OnNext(stopwatchEnded);
        }

        /// <summary>
        /// Applies only while a stopwatch is running and when the tag combination or notes differ.
        /// tagCombination must be non-null because Equals is called on it, while notes may be null.
        /// The change is announced as a new started event, not as a separate edit event.
        /// </summary>
        public async Task EditStopwatchAsync(string tagCombination, string notes)
        {
            var currentStopwatch = this.stopwatchState.CurrentStopwatchInstance;
            var stopwatchContext = currentStopwatch?.Context;

            if (stopwatchContext != null)
            {
                if ((!tagCombination.Equals(stopwatchContext.TagCombination))
                    || (!string.Equals(notes, stopwatchContext.Notes)))
                {
                    stopwatchContext = stopwatchContext.WithTagCombination(tagCombination)
                        .WithNotes(notes);

                    var color = await this.serverTagRepository.GetGroupCombinationColorAsync(stopwatchContext.TagCombination, CancellationToken.None).ConfigureAwait(false);
                    // State is checked again after the color lookup because a stop may have
                    // cleared it meanwhile. Edits whose tag combination gives an empty display
                    // name are ignored.
                    if ((this.stopwatchState.CurrentStopwatchInstance != null)
                        && (!string.IsNullOrEmpty(Oblatix.CyveTor.Shared.Tags.TagUtil.GetDisplayName(stopwatchContext.TagCombination))))
                    {
                        var updatedStopwatch = new StopwatchInstance(stopwatchContext, color);

                        // Unlike CreateStopwatchAsync, this persists the instance before updating
                        // state and broadcasting.
                        await this.stopwatchDatabase.SaveContextAsync(updatedStopwatch, CancellationToken.None).ConfigureAwait(false);
                        this.stopwatchState.UpdateRunningStopwatch(updatedStopwatch);

                        var stopwatchStarted = updatedStopwatch.Start(color);
                        this.broadcaster.OnNext(stopwatchStarted);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the stopped stopwatch into a saved tag on the server tag timeline. Any
        /// exception is logged and rethrown to EndStopwatchAsync, which then leaves the stopwatch
        /// running.
        /// </summary>
        private async Task DoCyveTorImportAsync(StopwatchContext stopwatchContext, System.DateTimeOffset endTime, CancellationToken cancellationToken)
        {
            try
            {
                var timelineInfo = this.timelineProvider.ServerTagTimeline;
                var timeline = await this.timelineService.GetTimelineAsync(timelineInfo.TimelineKey, CancellationToken.None).ConfigureAwait(false);

                if (timeline == null)
                {
                    // Without a local copy of the timeline nothing is saved or cleared, so the
                    // persisted stopwatch remains.
                    throw new System.InvalidOperationException("CyveTor database sync is required.");
                }

                // A null id means the timeline has no changes yet, so there is nothing for the
                // report generator to catch up with.
                var lastChangeId = timeline.GetLastChangeId();

                if (lastChangeId != null)
                {
                    // Wait for the report generator to catch up with the timeline, but time out
                    // just in case something goes wrong.
                    var report = await this.reportService.WaitForReportAsync(
                        ReportNames.Get<ActivityReportGenerator>(),
                        timeline.PublishKey,
                        lastChangeId.Sequence,
                        TimeSpan.FromSeconds(4),
                        cancellationToken).ConfigureAwait(false);

                    // A null result is treated as failure and aborts the save, which keeps the
                    // stopwatch context intact.
                    if (report == null)
                    {
                        throw new Exception("No report from report generator.");
                    }
                }

                var saveTagResult = await this.serverTagRepository.SaveTagAsync(
                    stopwatchContext.TagCombination,
                    stopwatchContext.Notes,
                    stopwatchContext.StartTime,
                    endTime,
                    cancellationToken).ConfigureAwait(false);
                // The context is cleared only after SaveTagAsync returns. If the save fails, the
                // context stays in the database and Initialize can restore it later.
                await this.stopwatchDatabase.ClearContextAsync(cancellationToken).ConfigureAwait(false);

                // The null-conditional chain plus the comparison with true treat a null result
                // like an empty activity list, which skips all notifications.
                if (saveTagResult?.ActivitiesAfterUpdate.Activities.Any() == true)
                {
                    // The requested interval runs from midnight of the start day to the next
                    // midnight. Example: a stopwatch started at 23:30 asks for the activities of
                    // the day it started, even if it ended after midnight.
                    var updatedInterval = saveTagResult.GetTagResultInterval(
                        stopwatchContext.StartTime.Date,
                        stopwatchContext.StartTime.Date.AddDays(1));

                    this.dayActivitiesChangedObserver.OnNext(new DayActivitiesChanged<ServerTagActivity>(updatedInterval));
                    this.scrollToPositionRequestObserver.OnNext(ScrollToPositionRequest.ScrollToTop);
                    // The scheduler may be null; then no synchronization is scheduled, but the
                    // observers have already been notified.
                    this.synchronizationScheduler?.Schedule();
                }
            }
            catch (Exception e)
            {
                ApplicationLog.WriteError(e);
                throw;
            }
        }
    }
}

/*
 * Starts and stops location and activity tracking by running the work on a given
 * SynchronizationContext. Starting posts the work and returns an already-completed task, while
 * stopping returns a task that completes once both stop calls have finished. Errors are logged,
 * not rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.Logging;

internal class SyncOperationRunner
{
    private readonly LocationUpdatesTracker locationUpdatesTracker;
    private readonly ActivityUpdatesTracker activityUpdatesTracker;
    private readonly SynchronizationContext context;

    public SyncOperationRunner(LocationUpdatesTracker locationUpdatesTracker,
        ActivityUpdatesTracker activityUpdatesTracker, SynchronizationContext context)
    {
        this.locationUpdatesTracker = locationUpdatesTracker;
        this.activityUpdatesTracker = activityUpdatesTracker;
        this.context = context;
    }

    public Task PostSyncAsync(CancellationToken cancellationToken)
    {
        context.Post(
            async state =>
            {
                try
                {
                    // If starting location tracking throws, activity updates are not started; the
                    // catch only logs.
                    await locationUpdatesTracker.StartTrackingAsync(cancellationToken);
                    await activityUpdatesTracker.StartActivityUpdatesAsync(cancellationToken);
                }
                catch (Exception exception)
                {
                    ApplicationLog.WriteError(exception);
                }
            }, null);
        return Task.FromResult(true);
    }

    public Task SendSync(CancellationToken cancellationToken)
    {
        // Send with an async lambda returns when the lambda reaches its first await, so completion
        // is signalled through this source instead.
        var stopped = new TaskCompletionSource<bool>();
        context.Send(
            async state =>
            {
                try
                {
                    // Stopping runs in the reverse order of starting.
                    await activityUpdatesTracker.StopActivityUpdatesAsync(cancellationToken);
                    await locationUpdatesTracker.StopTrackingAsync(cancellationToken);
                }
                catch (Exception exception)
                {
                    ApplicationLog.WriteError(exception);
                }
                // Set after the catch, so the task completes even when stopping failed.
                stopped.SetResult(true);
            }, null);
        return stopped.Task;
    }
}

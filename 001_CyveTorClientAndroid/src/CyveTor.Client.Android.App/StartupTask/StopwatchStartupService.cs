/*
 * Starts the stopwatch controller's initialization when the app starts, and disposes the display
 * and notification updaters when it stops. StartAsync passes the initialization task to Forget
 * without awaiting it, so Success is reported before initialization has finished. The updaters are
 * held only so StopAsync can dispose them.
 */
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Android.Notifications.SystemNotifications;
using CyveTor.Client.Android.Stopwatch;
using System.Threading;
using System.Threading.Tasks;

internal class StopwatchStartupService : IStartupService
{
    private readonly StopwatchController stopwatchController;
    private readonly StopwatchDisplayUpdater displayUpdater;
    private readonly SystemNotificationUpdater notificationUpdater;

    public StopwatchStartupService(
        StopwatchController stopwatchController,
        StopwatchDisplayUpdater displayUpdater,
        SystemNotificationUpdater notificationUpdater)
    {
        this.stopwatchController = stopwatchController;
        this.displayUpdater = displayUpdater;
        this.notificationUpdater = notificationUpdater;
    }

    public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        InitializeStopwatchAsync(cancellationToken).Forget();
        return Task.FromResult(StartupServiceStartResult.Success);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        // The null-conditional calls let StopAsync finish even if either updater was never
        // injected.
        displayUpdater?.Dispose();
        notificationUpdater?.Dispose();

        return Task.FromResult(true);
    }

    public async Task InitializeStopwatchAsync(CancellationToken cancellationToken)
    {
        await stopwatchController.Initialize(cancellationToken).ConfigureAwait(false);
    }
}

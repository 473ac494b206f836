/*
 * Adapts AndroidSystemEventMonitor to the startup-service lifecycle. Starting turns on its screen
 * and connectivity listeners, and stopping turns them off and disposes the monitor. Because the
 * monitor is a container singleton, a stop leaves that shared instance disposed.
 */
namespace CyveTor.Shared.Android.Monitors
{
    using System.Threading;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared.StartupServices;

    /// <summary>
    /// Android monitor implementation of IStartupService.
    /// </summary>
    public class AndroidMonitorModuleService : IStartupService
    {
        private readonly AndroidSystemEventMonitor _androidSystemEventMonitor;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidMonitorModuleService"/> class.
        /// </summary>
        /// <param name="androidSystemEventMonitor">Instance of AndroidSystemEventMonitor.</param>
        public AndroidMonitorModuleService(AndroidSystemEventMonitor androidSystemEventMonitor)
        {
            _androidSystemEventMonitor = androidSystemEventMonitor;
        }

        /// <inheritdoc />
        public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            _androidSystemEventMonitor.StartListening();
            // The listeners register synchronously, so an already-completed task carrying Success
            // is returned.
            return Task.FromResult(StartupServiceStartResult.Success);
        }

        /// <inheritdoc />
        public Task StopAsync(CancellationToken cancellationToken)
        {
            _androidSystemEventMonitor.StopListening();
            // StopListening runs first. Each inner monitor's Dispose calls StopListening again,
            // but its null-receiver check makes that second call do nothing.
            _androidSystemEventMonitor.Dispose();
            // The bool is only a way to return an already-completed Task.
            return Task.FromResult(true);
        }
    }
}

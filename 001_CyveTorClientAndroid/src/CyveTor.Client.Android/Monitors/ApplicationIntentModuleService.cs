/*
 * Startup service that ties ApplicationIntentMonitor to the app's start and stop phases.
 * StartAsync begins broadcast listening and reports success at once. StopAsync ends listening and
 * then disposes the monitor.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.StartupServices;

namespace CyveTor.Client.Android.Monitors
{
    public class ApplicationIntentModuleService : IStartupService
    {
        private readonly ApplicationIntentMonitor _applicationEventMonitor;

        public ApplicationIntentModuleService(ApplicationIntentMonitor applicationEventMonitor)
        {
            _applicationEventMonitor = applicationEventMonitor;
        }

        public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            _applicationEventMonitor.StartListening();

            return Task.FromResult(StartupServiceStartResult.Success);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // Stop listening before disposing, because the monitor's Dispose releases the receiver
            // without unregistering it from the application context.
            _applicationEventMonitor?.StopListening();
            _applicationEventMonitor?.Dispose();

            return Task.FromResult(true);
        }
    }
}

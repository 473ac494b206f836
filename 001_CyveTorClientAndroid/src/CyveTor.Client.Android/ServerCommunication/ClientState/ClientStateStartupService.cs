/*
 * Ties the client-state synchronization scheduler to the startup-service lifecycle: starting
 * subscribes the scheduler to stopwatch events, and stopping tears that subscription and its timer
 * down.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.StartupServices;

namespace CyveTor.Client.Android.ServerCommunication.ClientState
{
    public class ClientStateStartupService: IStartupService
    {
        private readonly ClientStateSynchronizationScheduler _clientStateSynchronizationScheduler;

        public ClientStateStartupService(ClientStateSynchronizationScheduler clientStateSynchronizationScheduler)
        {
            _clientStateSynchronizationScheduler = clientStateSynchronizationScheduler;
        }

        public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            _clientStateSynchronizationScheduler.Start();
            // Start finishes synchronously, so success is returned as an already-completed task.
            return Task.FromResult(StartupServiceStartResult.Success);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _clientStateSynchronizationScheduler.Stop();
            // Task.FromResult(false) only supplies a completed Task; the bool value is not seen
            // through the Task return type.
            return Task.FromResult(false);
        }
    }
}

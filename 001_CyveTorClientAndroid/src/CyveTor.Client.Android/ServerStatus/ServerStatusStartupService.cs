/*
 * Starts the server status cache when startup services run and stops it on shutdown, reporting
 * success at once because both calls return synchronously.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Storage.ServerStatus;

namespace CyveTor.Client.Android.ServerStatus
{
    public class ServerStatusStartupService : IStartupService
    {
        private readonly ServerStatusCache _serverStatusCache;

        public ServerStatusStartupService(ServerStatusCache serverStatusCache)
        {
            _serverStatusCache = serverStatusCache;
        }

        public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            _serverStatusCache.Start();
            return Task.FromResult(StartupServiceStartResult.Success);
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _serverStatusCache.Stop();
            // Returns an already-completed task; the false value is not visible through the Task
            // return type.
            return Task.FromResult(false);
        }
    }
}

using System;
using System.Collections.Concurrent;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared;

namespace CyveTor.Client.Storage.ServerStatus
{
    /// <summary>
    /// The last status of the synchronization of each server timeline, while started.
    /// </summary>
    public class ServerStatusCache
    {
        private readonly ServerSynchronizationService _serverSynchronizationService;
        private IDisposable _subscription;

        public ServerStatusCache(ServerSynchronizationService serverSynchronizationService)
        {
            _serverSynchronizationService = serverSynchronizationService;
        }

        /// <summary>By schema name.</summary>
        public ConcurrentDictionary<string, SynchronizationStatusChanged> LastStatusMessages { get; } = new ConcurrentDictionary<string, SynchronizationStatusChanged>();

        public void Start()
        {
            _subscription = _serverSynchronizationService.Observe().SafeSubscribe(status => LastStatusMessages[status.ServerTimeline.SchemaName] = status);
        }

        public void Stop()
        {
            _subscription?.Dispose();
            _subscription = null;
        }
    }
}

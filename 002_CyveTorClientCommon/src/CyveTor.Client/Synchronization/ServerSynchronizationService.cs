using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Storage.Synchronization;
using Oblatix.CyveTor.Shared.Logging;

namespace CyveTor.Client.Synchronization
{
    /// <summary>
    /// Synchronizes every timeline the server settings name, one run at a time; how each went is published.
    /// </summary>
    public class ServerSynchronizationService
    {
        private const int MaximumChangesPerRequest = 500;

        private readonly TimelineSynchronizationFactory _factory;
        private readonly TimelineSynchronizationService _timelineSynchronizationService;
        private readonly Subject<SynchronizationStatusChanged> _statusChanged = new Subject<SynchronizationStatusChanged>();
        private readonly object _syncRoot = new object();
        private Task _running = Task.CompletedTask;

        public ServerSynchronizationService(TimelineSynchronizationFactory factory, TimelineSynchronizationService timelineSynchronizationService)
        {
            _factory = factory;
            _timelineSynchronizationService = timelineSynchronizationService;
        }

        public IObservable<SynchronizationStatusChanged> Observe() => _statusChanged;

        /// <summary>Starts a run unless one is running; the task ends when the run has started.</summary>
        public Task SynchronizeAsync(Func<SettingsServer> getSettingsServer)
        {
            lock (_syncRoot)
            {
                if (_running.IsCompleted)
                {
                    _running = Task.Run(() => RunAsync(getSettingsServer()));
                }
            }

            return Task.CompletedTask;
        }

        public Task WaitForSynchronizationToCompleteAsync(TimeSpan timeout, CancellationToken cancellationToken)
        {
            Task running;
            lock (_syncRoot)
            {
                running = _running;
            }

            return running.WaitAsync(timeout, cancellationToken);
        }

        private async Task RunAsync(SettingsServer server)
        {
            if (server?.Url == null || server.IsSyncPaused)
            {
                return;
            }

            foreach (var serverTimeline in server.Timelines)
            {
                _statusChanged.OnNext(new SynchronizationStatusChanged(serverTimeline, SynchronizationStatusChangeType.Started, null));
                try
                {
                    await _timelineSynchronizationService.SynchronizeAsync(
                        _factory.CreateRemote(server, serverTimeline),
                        _factory.CreateLocal(serverTimeline),
                        _factory.CreateHandler(server, serverTimeline),
                        TimelineSynchronizationDirection.Both,
                        MaximumChangesPerRequest,
                        true,
                        null,
                        () => true,
                        key => ApplicationLog.WriteDebug($"Synchronized timeline {serverTimeline.SchemaName} {key}"),
                        CancellationToken.None).ConfigureAwait(false);
                    _statusChanged.OnNext(new SynchronizationStatusChanged(serverTimeline, SynchronizationStatusChangeType.Completed, null));
                }
                catch (Exception exception)
                {
                    ApplicationLog.WriteError(exception);
                    _statusChanged.OnNext(new SynchronizationStatusChanged(serverTimeline, SynchronizationStatusChangeType.Error, exception));
                }
            }
        }
    }
}

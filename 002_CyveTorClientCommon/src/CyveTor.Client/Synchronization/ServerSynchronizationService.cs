using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Storage.Synchronization;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.SystemInformation;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Synchronization
{
    [Flags]
    public enum TimelineSynchronizationDirection
    {
        FromServerToLocal = 1,
        FromLocalToServer = 2,
        Both = FromServerToLocal | FromLocalToServer
    }

    public enum SynchronizationStatusChangeType
    {
        Started,
        Completed,
        Error
    }

    /// <summary>
    /// How the synchronization of one server timeline went.
    /// </summary>
    public class SynchronizationStatusChanged
    {
        public SynchronizationStatusChanged(SettingsServerTimeline serverTimeline, SynchronizationStatusChangeType changeType, Exception exception)
        {
            ServerTimeline = serverTimeline;
            ChangeType = changeType;
            Exception = exception;
        }

        public SettingsServerTimeline ServerTimeline { get; }

        public SynchronizationStatusChangeType ChangeType { get; }

        public Exception Exception { get; }
    }

    /// <summary>
    /// Synchronizes the local timelines of one server timeline with their masters: the changes made here go to
    /// the master, the master's public changes come here. A server-home timeline gets a local replica when it
    /// has none; a device-home timeline gets its master on the server when it has none.
    /// </summary>
    public class TimelineSynchronizationService
    {
        private readonly IDeviceInfoReader _deviceInfoReader;

        public TimelineSynchronizationService(IDeviceInfoReader deviceInfoReader)
        {
            _deviceInfoReader = deviceInfoReader;
        }

        public async Task SynchronizeAsync(IRemoteTimelineSynchronizationDatabase remoteDatabase, ILocalTimelineSynchronizationDatabase localDatabase, TimelineSynchronizationHandler handler,
            TimelineSynchronizationDirection direction, int maximumChangesPerRequest, bool createMissingTimelines, string[] timelineKeys, Func<bool> canContinue, Action<string> onTimelineSynchronized, CancellationToken cancellationToken)
        {
            var serverTimeline = localDatabase.ServerTimeline;
            var localTimelines = await localDatabase.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);
            if (!localTimelines.Any() && createMissingTimelines && serverTimeline.Home == TimelineHome.Server)
            {
                await CreateLocalReplicaAsync(remoteDatabase, localDatabase, serverTimeline, cancellationToken).ConfigureAwait(false);
                localTimelines = await localDatabase.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);
            }

            foreach (var timeline in localTimelines.Where(t => timelineKeys == null || timelineKeys.Contains(t.TimelineKey)))
            {
                if (!canContinue())
                {
                    return;
                }

                var remote = await remoteDatabase.GetTimelineStateAsync(timeline.TimelineKey, cancellationToken).ConfigureAwait(false);
                if (remote == null)
                {
                    if (!createMissingTimelines || serverTimeline.Home != TimelineHome.Device)
                    {
                        throw new RemoteTimelineNotFoundException(timeline.TimelineKey);
                    }

                    remote = await remoteDatabase.CreateTimelineMasterAsync(timeline.TimelineKey, null, timeline.Schema.Type, false, true, cancellationToken).ConfigureAwait(false);
                }

                // The pull starts where the last one ended, before this run's push.
                var lastPulledChangeId = (await localDatabase.GetTimelineStateAsync(timeline.TimelineKey, cancellationToken).ConfigureAwait(false)).LastPublicChangeId;
                var pushedChangeIds = new HashSet<RandomSequence>();

                // A master with no changes yet also gets those its timeline already had from elsewhere (e.g. a legacy master).
                var isNewMaster = remote.LastPublicChangeId == null && lastPulledChangeId != null;
                if (isNewMaster || direction.HasFlag(TimelineSynchronizationDirection.FromLocalToServer))
                {
                    var changes = isNewMaster
                        ? await localDatabase.GetChangesAsync(timeline.TimelineKey, cancellationToken).ConfigureAwait(false)
                        : await localDatabase.GetPrivateChangesAsync(timeline.TimelineKey, cancellationToken).ConfigureAwait(false);
                    if (changes.Any())
                    {
                        var pushed = await remoteDatabase.PushChangesAsync(timeline.TimelineKey, changes, cancellationToken).ConfigureAwait(false);
                        await localDatabase.CommitPrivateChangesAsync(timeline.TimelineKey, pushed.Committed, null, cancellationToken).ConfigureAwait(false);
                        remote = pushed.State;
                        pushedChangeIds.UnionWith(pushed.Committed.Select(c => c.Value));
                    }
                }

                if (direction.HasFlag(TimelineSynchronizationDirection.FromServerToLocal))
                {
                    while (remote.LastPublicChangeId != null && (lastPulledChangeId == null || lastPulledChangeId.Sequence < remote.LastPublicChangeId.Sequence))
                    {
                        var newChanges = await remoteDatabase.GetNewPublicChangesAsync(timeline.TimelineKey, lastPulledChangeId, maximumChangesPerRequest, cancellationToken).ConfigureAwait(false);

                        // The changes just pushed are here already, in the master's order unless another device's change came before them.
                        var changesToAdd = newChanges.Changes.SkipWhile(c => pushedChangeIds.Contains(c.ChangeId)).ToArray();
                        if (changesToAdd.Any())
                        {
                            pushedChangeIds.Clear();
                        }

                        await localDatabase.AddPublicChangesAsync(timeline.TimelineKey, lastPulledChangeId, changesToAdd, newChanges.TimelineSynchronizationState.LastPublicChangeId?.Sequence, cancellationToken).ConfigureAwait(false);
                        remote = newChanges.TimelineSynchronizationState;
                        if (!newChanges.Changes.Any())
                        {
                            break;
                        }

                        lastPulledChangeId = newChanges.Changes.Last().ChangeId;
                    }
                }

                onTimelineSynchronized(timeline.TimelineKey);
            }
        }

        private async Task CreateLocalReplicaAsync(IRemoteTimelineSynchronizationDatabase remoteDatabase, ILocalTimelineSynchronizationDatabase localDatabase, SettingsServerTimeline serverTimeline, CancellationToken cancellationToken)
        {
            var schema = ChangeLogSchemas.FromName(serverTimeline.SchemaName);
            var master = (await remoteDatabase.GetTimelinesAsync(cancellationToken).ConfigureAwait(false))
                .Where(t => t.UpdateProtocol == TimelineUpdateProtocol.ChangeLog.ToString())
                .OrderByDescending(t => t.LastUpdate?.UpdatedUtcTime)
                .FirstOrDefault();
            var state = master != null
                ? await remoteDatabase.GetTimelineStateAsync(master.TimelineKey, cancellationToken).ConfigureAwait(false)
                : await remoteDatabase.CreateTimelineMasterAsync(Guid.NewGuid().ToString(), null, schema.Type, true, true, cancellationToken).ConfigureAwait(false);
            var environment = SystemEnvironment.CreateCurrent(SystemInfo.Current, await _deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false));
            await localDatabase.CreateTimelineReplicaAsync(state.TimelineKey, null, schema.Type, environment, (int?)state.LastPublicChangeId?.Sequence, cancellationToken).ConfigureAwait(false);
        }
    }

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

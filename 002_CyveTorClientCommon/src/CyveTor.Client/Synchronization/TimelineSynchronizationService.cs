using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Storage.Synchronization;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.SystemInformation;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Synchronization
{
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
}

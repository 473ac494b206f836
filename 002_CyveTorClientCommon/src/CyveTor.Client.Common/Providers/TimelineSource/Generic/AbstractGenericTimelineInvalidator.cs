/*
 * Reconciles the device's local timelines for a set of owned change-log schemas with the schemas
 * the caller currently tracks, within the current system environment. InvalidateAsync sorts each
 * owned schema into keep, delete or create. Only when something must change does it run
 * BeforeInvalidateAsync, the delete step, the pull step and AfterInvalidateAsync, in that order.
 * The pull step asks the remote configurator for a matching server timeline and sends
 * non-change-log protocols to a legacy hook. It creates local timelines for schemas the server
 * lacks. Subclasses change the process through the virtual hooks.
 */
namespace CyveTor.Client.Common.Providers.TimelineSource.Generic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared.AppSettings;
    using Oblatix.CyveTor.Shared.DeviceInformation;
    using Oblatix.CyveTor.Shared.Logging;
    using Oblatix.CyveTor.Shared.SystemInformation;

    using CyveTor.Client.ServerCommunication.V3.Resources;
    using CyveTor.Client.Synchronization;

    using global::Shared.Storage.Timelines;
    using global::Shared.Storage.Timelines.ChangeLogs.Schema;

    /// <summary>
    /// Base for invalidators; the virtual members are the extension points, and every default
    /// except the legacy pull completes without error.
    /// </summary>
    public abstract class AbstractGenericTimelineInvalidator
    {
        /// <summary>
        /// Server timeline settings are read from a new snapshot on every pull and create call.
        /// </summary>
        private readonly GlobalAppSettings appSettings;

        private readonly ITimelineService timelineService;

        private readonly IRemoteTimelineConfigurator remoteTimelineConfigurator;

        private readonly IDeviceInfoReader deviceInfoReader;

        protected AbstractGenericTimelineInvalidator(GlobalAppSettings appSettings, ITimelineService timelineService, IRemoteTimelineConfigurator remoteTimelineConfigurator, IDeviceInfoReader deviceInfoReader)
        {
            this.appSettings = appSettings;
            this.timelineService = timelineService;
            this.remoteTimelineConfigurator = remoteTimelineConfigurator;
            this.deviceInfoReader = deviceInfoReader;
        }

        /// <summary>
        /// Returns the keys of the timelines that should be active: kept local ones first, then
        /// those pulled or created. Schemas that are tracked but not owned are ignored.
        /// </summary>
        public async Task<string[]> InvalidateAsync(Timeline[] localTimelines, ChangeLogSchema[] trackedSchemas, ChangeLogSchema[] ownedSchemas, bool allowCreate, CancellationToken cancellationToken)
        {
            var deviceInfo = await deviceInfoReader.GetDeviceInfoAsync(cancellationToken).ConfigureAwait(false);
            var currentInfo = SystemInfo.Current;
            // The environment id built here filters local timelines, and the environment is passed
            // as the home environment to every delete, pull and create.
            var currentEnvironment = SystemEnvironment.CreateCurrent(currentInfo, deviceInfo);

            var deletedSchemas = new List<ChangeLogSchema>();
            var createSchemas = new List<ChangeLogSchema>();
            var timelineKeys = new List<string>();

            foreach (var schema in ownedSchemas)
            {
                try
                {
                    // Only a local timeline in the current environment counts; one with the same
                    // schema type name in another environment is treated as absent.
                    var localTimeline = localTimelines.FirstOrDefault(t => t.Schema.Type.Name == schema.Type.Name && t.EnvironmentId == currentEnvironment.EnvironmentId);
                    var localTimelineKey = localTimeline?.TimelineKey;

                    // Example: owned {A,B,C}, tracked {A,B}, local timelines for A and C; C is
                    // queued for deletion, B for creation, and A's key is kept.
                    if (trackedSchemas.Contains(schema) == false)
                    {
                        if (localTimelineKey != null)
                            deletedSchemas.Add(schema);
                        continue;
                    }

                    if (localTimelineKey == null)
                    {
                        createSchemas.Add(schema);
                        continue;
                    }

                    timelineKeys.Add(localTimelineKey);
                }
                catch (Exception e)
                {
                    // A failure for one schema is logged, and that schema is left out of every
                    // list so the rest still proceed.
                    ApplicationLog.WriteError(new Exception("Failed to update " + schema.Type.Name + " timeline", e));
                }
            }

            // With nothing to delete or create, the hooks are not run and the result holds only
            // the kept keys.
            if ((deletedSchemas.Any() == false) && (createSchemas.Any() == false))
                return timelineKeys.ToArray();

            // Deletes run before pulls; an exception from either step skips AfterInvalidateAsync,
            // since no try/finally surrounds them.
            await BeforeInvalidateAsync(cancellationToken).ConfigureAwait(false);

            await DeleteTimelinesAsync(deletedSchemas.ToArray(), currentEnvironment, cancellationToken).ConfigureAwait(false);

            var createdKeys = await PullTimelinesAsync(createSchemas.ToArray(), currentEnvironment, cancellationToken).ConfigureAwait(false);

            await AfterInvalidateAsync(cancellationToken).ConfigureAwait(false);

            timelineKeys.AddRange(createdKeys);

            return timelineKeys.ToArray();
        }

        protected virtual async Task OnDeleteTimelinesAsync(ChangeLogSchema[] timelineSchemas, SystemEnvironment homeEnvironment, CancellationToken cancellationToken)
        {
            await remoteTimelineConfigurator.EnsureTimelinesOfSchemaDoesNotExistAsync(timelineSchemas.Select(ci => ci.Type.Name).ToArray(), homeEnvironment, nameof(AbstractGenericTimelineInvalidator), cancellationToken).ConfigureAwait(false);
        }

        protected virtual async Task<string[]> OnCreateTimelinesAsync(ChangeLogSchema[] timelineSchemas, SystemEnvironment homeEnvironment, CancellationToken cancellationToken)
        {
            var createKeys = new List<string>();

            // One key generated per call is passed to every timeline created in that call, both
            // client-master and replica.
            var localKey = Guid.NewGuid().ToString();

            for (var index = 0; index < timelineSchemas.Length; index++)
            {
                var schema = timelineSchemas[index];
                // A schema is client-master when no server timeline setting includes its type name
                // with a device home; otherwise a replica is created, with homeEnvironment passed
                // in two argument positions.
                var isClientMaster = appSettings.GetSnapshot().GetServer().Timelines.Any(cm => cm.Includes(schema.Type.Name, TimelineHome.Device)) == false;

                var createTimeline = isClientMaster
                    ? CreateTimeline.ClientMaster(localKey, 0, null, schema, null, homeEnvironment)
                    : CreateTimeline.Replica(localKey, homeEnvironment, 0, null, schema, null, homeEnvironment);

                var createdTimeline = await timelineService.CreateTimelineAsync(createTimeline, cancellationToken).ConfigureAwait(false);
                createKeys.Add(createdTimeline.TimelineKey);
            }

            return createKeys.ToArray();
        }

        protected virtual Task<string> PullRemoteLegacyTimelineAsync(V3TimelineResource remoteTimeline, CancellationToken cancellationToken)
        {
            // By default, any server timeline that does not use the change-log protocol is
            // rejected; a null protocol appears as empty text in the message.
            throw new NotSupportedException("Timeline " + (remoteTimeline.UpdateProtocol ?? string.Empty) + " for '" + remoteTimeline.Schema.Name + "'");
        }

        protected virtual Task BeforeInvalidateAsync(CancellationToken cancellationToken)
        {
            // The default hooks return an already completed task.
            return Task.FromResult(true);
        }

        protected virtual Task AfterInvalidateAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        private Task DeleteTimelinesAsync(ChangeLogSchema[] timelineSchemas, SystemEnvironment homeEnvironment, CancellationToken cancellationToken)
        {
            return OnDeleteTimelinesAsync(timelineSchemas, homeEnvironment, cancellationToken);
        }

        private async Task<string[]> PullTimelinesAsync(ChangeLogSchema[] timelineSchemas, SystemEnvironment homeEnvironment, CancellationToken cancellationToken)
        {
            var settings = appSettings.GetSnapshot().GetServer();
            var missingSchemas = new List<ChangeLogSchema>();
            var timelineKeys = new List<string>();

            foreach (var schema in timelineSchemas)
            {
                var remoteTimeline = await remoteTimelineConfigurator.FindServerTimelineAsync(schema, settings, null, cancellationToken).ConfigureAwait(false);
                if (remoteTimeline == null)
                {
                    missingSchemas.Add(schema);
                    continue;
                }

                // The protocol is compared as a string to the ChangeLog enum name, so a null
                // protocol also takes the legacy path.
                if (remoteTimeline.UpdateProtocol != TimelineUpdateProtocol.ChangeLog.ToString())
                {
                    timelineKeys.Add(await PullRemoteLegacyTimelineAsync(remoteTimeline, cancellationToken).ConfigureAwait(false));
                    continue;
                }

                timelineKeys.Add(await remoteTimelineConfigurator.PullRemoteTimelineAsync(remoteTimeline, TimelineHome.Device, homeEnvironment, cancellationToken).ConfigureAwait(false));
            }

            // Schemas the server does not know are created locally after all pulls, so their keys
            // come last.
            timelineKeys.AddRange(await OnCreateTimelinesAsync(missingSchemas.ToArray(), homeEnvironment, cancellationToken).ConfigureAwait(false));

            return timelineKeys.ToArray();
        }
    }
}

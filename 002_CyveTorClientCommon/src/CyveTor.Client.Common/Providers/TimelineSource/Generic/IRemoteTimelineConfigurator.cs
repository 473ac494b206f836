/*
 * Declares asynchronous operations that find a server timeline matching a change-log schema,
 * server settings and an optional update protocol. Others pull a remote timeline into a local home
 * for an environment, or ensure that no timelines of one or several schemas exist, for a stated
 * reason.
 */
using System.Threading.Tasks;
using System.Threading;
using CyveTor.Client.ServerCommunication.V3.Resources;
using CyveTor.Client.Synchronization;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Oblatix.CyveTor.Shared.SystemInformation;

namespace CyveTor.Client.Common.Providers.TimelineSource.Generic
{
    public interface IRemoteTimelineConfigurator
    {
        Task<V3TimelineResource> FindServerTimelineAsync(ChangeLogSchema changeLogSchema, SettingsServer serverSettings, TimelineUpdateProtocol? updateProtocol, CancellationToken cancellationToken);

        Task<string> PullRemoteTimelineAsync(V3TimelineResource remoteTimelineResource, string timelineHome, SystemEnvironment homeEnvironment, CancellationToken cancellationToken);

        Task EnsureTimelinesOfSchemaDoesNotExistAsync(string schemaName, SystemEnvironment systemEnvironment, string reason, CancellationToken cancellationToken);
        /// <summary>
        /// Array overload of the single-schema method above, covering several schema names in one
        /// call.
        /// </summary>
        Task EnsureTimelinesOfSchemaDoesNotExistAsync(string[] schemaNames, SystemEnvironment systemEnvironment, string reason, CancellationToken cancellationToken);
    }
}

/*
 * Registers database service providers found in the loaded assemblies as a startup step, so
 * storage services can be resolved afterwards. StartAsync scans every non-dynamic assembly, passes
 * them with the app settings snapshot and DefaultProviderName to DatabaseServiceProviderHelper,
 * then applies the new registrations to the injected container. DefaultProviderName is static and
 * read only inside StartAsync, so it must be assigned before startup runs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;
using Oblatix.CyveTor.Shared.AppSettings;
using Autofac;
using Autofac.Core;
using Oblatix.CyveTor.Shared.Ioc.Autofac;
using Oblatix.CyveTor.Shared.StartupServices;

namespace CyveTor.Client.Common.EventDatabase
{
    public class EventStorageConfigurationService : IStartupService
    {
        /// <summary>
        /// Static, so one value is shared by every instance; a value assigned after StartAsync has
        /// no effect on registrations already made.
        /// </summary>
        public static string DefaultProviderName { get; set; }

        private readonly IGlobalAppSettingsSnapshot appSettingsSnapshot;
        private readonly IContainer container;

        public EventStorageConfigurationService(
            IGlobalAppSettingsSnapshot appSettingsSnapshot,
            IContainer container)
        {
            this.appSettingsSnapshot = appSettingsSnapshot;
            this.container = container;
        }

        public Task<StartupServiceStartResult> StartAsync(
            CancellationToken cancellationToken)
        {
            // A separate builder gathers the new registrations so they can be added to the
            // container that already exists.
            var builder = new ContainerBuilder();

            // Dynamic assemblies are excluded before the scan.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(n => !n.IsDynamic).ToArray();

            DatabaseServiceProviderHelper.RegisterAssemblyServices(
                builder,
                assemblies,
                appSettingsSnapshot,
                StringTable.GetString(33600),
                DatabaseTypes.Other,
                DefaultProviderName);

            // The registrations take effect only here; until then nothing resolved from the
            // container sees them.
            builder.UpdateContainer(container);

            return Task.FromResult(StartupServiceStartResult.Success);
        }

        public Task StopAsync(
            CancellationToken cancellationToken)
        {
            // Stopping has nothing to undo.
            return Task.FromResult(false);
        }
    }
}

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Autofac;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DeviceInformation;
using Oblatix.CyveTor.Shared.Ioc.Autofac;
using Oblatix.CyveTor.Shared.Logging;
using CyveTor.Client.Android.Crashes;
using CyveTor.Client.Android.Monitors;
using CyveTor.Client.Android.Notifications.SystemNotifications;
using CyveTor.Client.Android.Providers.Poi.Google;
using CyveTor.Client.Android.Providers.TimelineSource;
using CyveTor.Client.Android.ServerCommunication.ClientState;
using CyveTor.Client.Android.ServerStatus;
using CyveTor.Client.Android.SslCertificates;
using CyveTor.Client.Android.Storage.DatabaseInitialization.ApplicationSettingsUpgrade;
using CyveTor.Client.Android.Storage.DatabaseInitialization.DatabaseSettingsSourceUpgrade;
using CyveTor.Client.Android.Storage.DatabaseInitialization.LegacyUpgrade;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Common.EventDatabase;
using CyveTor.Client.Common.EventDatabase.Locations;
using CyveTor.Client.Common.Providers.Poi;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.Licensing.Cloud;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.EventTracking.ValueProviders;
using CyveTor.Shared.Android;
using CyveTor.Shared.Android.Configuration;
using CyveTor.Shared.Android.Monitors;
using CyveTor.Shared.Android.ServiceLocator;
using Shared.Storage;

namespace CyveTor.Client.Android
{
    /// <summary>
    /// The app: builds the container from every module, sets the service locator and runs the startup services.
    /// </summary>
    [Application(Name = "com.oblatix.cyvetor.CyveTorApplication", Label = "CyveTor")]
    public class CyveTorApplication : global::Android.App.Application
    {
        private IContainer _container;
        private StartupServiceRegistry _startupServices;

        public CyveTorApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The startup services have all started (or one failed).</summary>
        public Task Started { get; private set; } = Task.CompletedTask;

        /// <summary>The startup services have all stopped; the container goes with the process, as on Android.</summary>
        public Task Stopped { get; private set; } = Task.CompletedTask;

        public override void OnCreate()
        {
            base.OnCreate();
            CrashLogger.RegisterManagedExceptionHandling();

            var builder = new ContainerBuilder();
            builder.RegisterModule<AndroidSharedModule>();
            builder.RegisterModule<ConfigurationModule>();
            builder.RegisterModule<AndroidMonitorModule>();
            builder.RegisterModule<CrashLoggerModule>();
            builder.RegisterModule<PermissionModule>();
            builder.RegisterModule<ApplicationMonitorModule>();
            builder.RegisterModule<AndroidValueProvidersModule>();
            builder.RegisterModule<ClientStateModule>();
            builder.RegisterModule<MapboxModule>();
            builder.RegisterModule<AndroidApplicationTrackingModule>();
            builder.RegisterModule<ServiceRegistrationModule>();
            builder.RegisterModule<ClientModule>();
            builder.RegisterModule<TimelineSourceModule>();
            builder.RegisterModule<ServicesModule>();
            builder.RegisterModule<SystemNotificationsModule>();
            builder.RegisterModule<ApplicationNotificationsModule>();
            builder.RegisterModule<LocationsDatabaseModule>();
            builder.RegisterModule<PoiIconProviderModule>();
            builder.RegisterModule<QueryableTimelineSourceModule>();
            builder.RegisterModule<QueryableTimelineModule>();
            builder.RegisterModule<StorageModule>();
            builder.RegisterModule<ClientServicesModule>();
            builder.RegisterSource(new EventBusRegistrationSource());

            builder.RegisterInstance(PackageManager);
            builder.RegisterInstance(SynchronizationContext).As<SynchronizationContext>();
            builder.Register(context => _container).As<IContainer>().ExternallyOwned();
            builder.RegisterInstance(new GlobalAppSettings(Path.Combine(FilesDir.AbsolutePath, "settings.json")));
            builder.RegisterType<AndroidDeviceInfoReader>().As<IDeviceInfoReader>().SingleInstance();
            builder.RegisterType<LicenseService>().As<ICloudLicenseService, Licensing.ILicenseService>().SingleInstance();
            builder.RegisterType<ApiConfiguration>().SingleInstance();
            builder.RegisterType<GoogleWebApi>().SingleInstance();

            _startupServices = new StartupServiceRegistry(builder);
            _startupServices
                .Add<EventStorageConfigurationService>()
                .Add<ApplicationSettingsUpgradeService>()
                .Add<DatabaseSettingsSourceUpgradeService>()
                .Add<DatabaseLegacyUpgradeService>()
                .Add<LocalStoreTimelineLegacyUpgradeService>()
                .Add<ServerTagTimelineStartupService>()
                .Add<QueryableTimelineService>()
                .AddAndroidSharedServices()
                .Add<ApplicationIntentModuleService>()
                .Add<StartupService>()
                .Add<AndroidSynchronizationService>()
                .Add<ClientStateStartupService>()
                .Add<ServerStatusStartupService>()
                .Add<StopwatchStartupService>()
                .Add<SslCertificateExceptionService>();

            _container = builder.Build();
            ServiceLocator.Current = new AutofacServiceLocator(_container);

            Started = StartAsync();
        }

        public override void OnTerminate()
        {
            Stopped = StopAsync();
            base.OnTerminate();
        }

        private async Task StartAsync()
        {
            try
            {
                await _startupServices.StartAsync(_container, CancellationToken.None).ConfigureAwait(false);
                _container.Resolve<ManualCrashLogEventHandler>();
                _container.Resolve<ICloudLicenseService>();
                _container.Resolve<SystemNotificationUpdater>().Initialize(ApplicationInfo.Icon, ApplicationInfo.Icon, PackageManager.GetLaunchIntentForPackage(PackageName));
                CyveTorClientService.Invoke(this, CyveTorClientService.CreateScheduleSynchronizationIntent(false));
            }
            catch (Exception exception)
            {
                ApplicationLog.WriteError(exception);
                throw;
            }
        }

        private async Task StopAsync()
        {
            await Started.ContinueWith(_ => { }).ConfigureAwait(false);
            await _startupServices.StopAsync(CancellationToken.None).ConfigureAwait(false);
            ApplicationLog.WriteShutdownInfo();
        }
    }
}

using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions;
using Autofac;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.StartupServices;

class ServiceRegistrationModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<LocationEventRecorder>().SingleInstance();
        builder.RegisterType<ServerTagTimelineSync>().SingleInstance();
        builder.RegisterType<LocationUpdatesTracker>().SingleInstance();
        builder.RegisterType<ActivityUpdatesTracker>().SingleInstance();
        builder.RegisterType<SyncOperationRunner>().SingleInstance();
    }
}

class StartupService : IStartupService
{
    private readonly LocationEventRecorder _locationEventRecorder;
    private readonly ServerTagTimelineSync _serverTagTimelineSync;
    private readonly LocationSuggestionsService _locationSuggestionsService;

    public StartupService(LocationEventRecorder locationEventRecorder, ServerTagTimelineSync serverTagTimelineSync, LocationSuggestionsService locationSuggestionsService)
    {
        _locationEventRecorder = locationEventRecorder;
        _serverTagTimelineSync = serverTagTimelineSync;
        _locationSuggestionsService = locationSuggestionsService;
    }

    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        await _locationEventRecorder.StartAsync(cancellationToken);
        await _serverTagTimelineSync.CanSyncAsync(cancellationToken);
        await _locationSuggestionsService.StartAsync(cancellationToken);
        return StartupServiceStartResult.Success;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        await _locationSuggestionsService.StopAsync(cancellationToken);
        await _serverTagTimelineSync.StopAsync(cancellationToken);
        await _locationEventRecorder.StopAsync(cancellationToken);
    }
}

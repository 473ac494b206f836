/*
 * Starts the location event recorder, the server tag timeline sync check and the location
 * suggestions service in a fixed order at startup, and stops them in reverse order.
 */
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.LocationSuggestions;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.StartupServices;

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

    /// <summary>
    /// Steps run one after another, so an exception or cancellation skips the later steps. Success
    /// is returned only after all three complete.
    /// </summary>
    public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
    {
        await _locationEventRecorder.StartAsync(cancellationToken);
        await _serverTagTimelineSync.CanSyncAsync(cancellationToken);
        await _locationSuggestionsService.StartAsync(cancellationToken);
        return StartupServiceStartResult.Success;
    }

    /// <summary>
    /// Stops in reverse of start order, so the suggestions service stops first and the recorder
    /// last.
    /// </summary>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        await _locationSuggestionsService.StopAsync(cancellationToken);
        await _serverTagTimelineSync.StopAsync(cancellationToken);
        await _locationEventRecorder.StopAsync(cancellationToken);
    }
}

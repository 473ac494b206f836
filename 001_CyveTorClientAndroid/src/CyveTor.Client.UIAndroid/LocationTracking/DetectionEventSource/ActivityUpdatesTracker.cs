/*
 * Registers for Play Services activity-recognition updates, which arrive as broadcasts carrying
 * DetectionEventIntentHandlerService's detected-activity action. StartActivityUpdatesAsync creates
 * the client and requests updates at the configured scan interval. StopActivityUpdatesAsync
 * removes the updates and disposes that client, so it must only be called after a start. Both
 * calls use the single PendingIntent created when the tracker is constructed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Oblatix.CyveTor.Shared.AppSettings;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.LocationTracking;

class ActivityUpdatesTracker
{
    public ActivityUpdatesTracker(IGlobalAppSettingsSnapshot globalAppSettingsSnapshot)
    {
        _globalAppSettingsSnapshot = globalAppSettingsSnapshot;
    }

    private readonly IGlobalAppSettingsSnapshot _globalAppSettingsSnapshot;
    /// <summary>
    /// Built once per instance, so the removal in Stop passes the same intent that was registered
    /// in Start.
    /// </summary>
    private readonly PendingIntent _pendingIntent = GetPendingIntent();
    private ActivityRecognitionClient _activityRecognitionClient;

    public async Task StartActivityUpdatesAsync(CancellationToken cancellationToken)
    {
        // This is the only place the client is assigned. Calling Stop before Start would
        // dereference null.
        _activityRecognitionClient = new ActivityRecognitionClient(Application.Context.ApplicationContext);
        // The setting is read in whole seconds and converted to milliseconds, for example 30
        // becomes 30000.
        TimeSpan scanInterval = TimeSpan.FromSeconds(_globalAppSettingsSnapshot.Get<int>(AppSettingsNames.GooglePlayPlacesDetectionEventSource_ActivityTracking_ScanIntervalInSec));
        await _activityRecognitionClient.RequestActivityUpdatesAsync((long)scanInterval.TotalMilliseconds, _pendingIntent).ConfigureAwait(continueOnCapturedContext: false);
    }


    public async Task StopActivityUpdatesAsync(CancellationToken cancellationToken)
    {
        await _activityRecognitionClient.RemoveActivityUpdatesAsync(_pendingIntent).ConfigureAwait(continueOnCapturedContext: false);

        _activityRecognitionClient.Dispose();
    }

    private static PendingIntent GetPendingIntent()
    {
        var intent = new Intent(Application.Context.ApplicationContext, typeof(DetectionEventIntentHandlerService));
        intent.SetAction(DetectionEventIntentHandlerService.System_LocationTracking_DetectionEventSource_GoogleServices_DetectedActivityUpdate_Action);

        // CancelCurrent cancels any existing PendingIntent with the same request code and intent
        // before creating this one. Constructing a second tracker therefore invalidates the intent
        // held by the first.
        return PendingIntent.GetBroadcast(Application.Context.ApplicationContext, DetectionEventIntentHandlerService.System_LocationTracking_DetectionEventSource_GoogleServices_DetectedActivityUpdate_RequestCode, intent, PendingIntentFlags.CancelCurrent);
    }
}

/*
 * Requests fused-location updates from Play Services, delivered as broadcasts carrying
 * DetectionEventIntentHandlerService's location-update action. StartTrackingAsync checks the
 * Places permission, builds a request from global settings, and notifies the observer with the
 * request's priority and interval. It then creates the client and registers the shared
 * PendingIntent. StopTrackingAsync unregisters that same intent and disposes the client, so it
 * depends on a prior start having reached client creation.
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
using CyveTor.Client.Android.Permissions;
using CyveTor.Places.Models;

class LocationUpdatesTracker
{
    public LocationUpdatesTracker(IGlobalAppSettingsSnapshot globalAppSettingsSnapshot, PermissionManager permissionManager, IObserver<TrackingStartedEvent> trackingStartedObserver)
    {
        _globalAppSettingsSnapshot = globalAppSettingsSnapshot;
        _permissionManager = permissionManager;
        _trackingStartedObserver = trackingStartedObserver;
    }

    private readonly IGlobalAppSettingsSnapshot _globalAppSettingsSnapshot;
    private readonly PermissionManager _permissionManager;
    private readonly IObserver<TrackingStartedEvent> _trackingStartedObserver;
    private readonly PendingIntent _pendingIntent = GetPendingIntent();
    private FusedLocationProviderClient _fusedLocationClient;

    /// <summary>
    /// Each read builds a new request from the current settings snapshot. Every interval is
    /// configured in seconds and sent in milliseconds, for example 60 becomes 60000.
    /// </summary>
    private LocationRequest LocationRequest => new LocationRequest()
        .SetPriority(_globalAppSettingsSnapshot.Get<int>(AppSettingsNames.GooglePlayPlacesDetectionEventSource_LocationTracking_LocationPriority))
        .SetInterval((long)TimeSpan.FromSeconds(_globalAppSettingsSnapshot.Get<int>(AppSettingsNames.GooglePlayPlacesDetectionEventSource_LocationTracking_IntervalInSec)).TotalMilliseconds)
        .SetFastestInterval((long)TimeSpan.FromSeconds(_globalAppSettingsSnapshot.Get<int>(AppSettingsNames.GooglePlayPlacesDetectionEventSource_LocationTracking_FastestIntervalInSec)).TotalMilliseconds)
        .SetMaxWaitTime((long)TimeSpan.FromSeconds(_globalAppSettingsSnapshot.Get<int>(AppSettingsNames.GooglePlayPlacesDetectionEventSource_LocationTracking_MaxWaitTimeInSec)).TotalMilliseconds);

    public async Task StartTrackingAsync(CancellationToken cancellationToken)
    {
        // The permission check runs before anything else. Without permission it throws a Java
        // SecurityException, so no event is sent and no client is created.
        if (!_permissionManager.GetPermissions(CyveTorFeature.Places))
            throw new Java.Lang.SecurityException("No permission to track user location.");

        // The property is read once so that the observer event and the registration carry
        // identical values. Reading it again would rebuild the request from settings.
        LocationRequest locationRequest = LocationRequest;

        // The observer is notified before the client exists and before registration, so the event
        // is raised even if the request that follows fails.
        _trackingStartedObserver.OnNext(new TrackingStartedEvent(DateTime.UtcNow, locationRequest.Priority, locationRequest.Interval));

        // This is the only assignment of the client, and Stop relies on it.
        _fusedLocationClient = LocationServices.GetFusedLocationProviderClient(Application.Context.ApplicationContext);
        await _fusedLocationClient.RequestLocationUpdatesAsync(locationRequest, _pendingIntent);
    }

    public async Task StopTrackingAsync(CancellationToken cancellationToken)
    {
        await _fusedLocationClient.RemoveLocationUpdatesAsync(_pendingIntent).ConfigureAwait(continueOnCapturedContext: false);

        _fusedLocationClient.Dispose();
    }

    private static PendingIntent GetPendingIntent()
    {
        var intent = new Intent(Application.Context.ApplicationContext, typeof(DetectionEventIntentHandlerService));
        intent.SetAction(DetectionEventIntentHandlerService.System_LocationTracking_DetectionEventSource_GoogleServices_LocationUpdate_Action);
        // CancelCurrent replaces any earlier PendingIntent with this request code and intent,
        // which cancels the one held by a previously constructed tracker.
        return PendingIntent.GetBroadcast(Application.Context.ApplicationContext, DetectionEventIntentHandlerService.System_LocationTracking_DetectionEventSource_GoogleServices_LocationUpdate_RequestCode, intent, PendingIntentFlags.CancelCurrent);
    }
}

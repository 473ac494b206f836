/*
 * Keeps sync running only while a locations timeline exists. Once the subscriptions are set up, a
 * created locations timeline or a granted location permission starts sync through the runner, and
 * a deleted one stops it. Start and stop share one async lock and the _loaded flag, so repeated
 * events call the runner at most once per transition. StopAsync drops all three subscriptions
 * before stopping sync.
 */
using Android;
using Android.Content;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AsyncHelpers;
using JetBrains.Annotations;
using CyveTor.Client.Android.Permissions.Events;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

internal class ServerTagTimelineSync
{
    private readonly SyncOperationRunner _syncOperationRunner;
    private readonly IObservable<TimelineDeletedEvent> _timelineDeleted;
    private readonly IObservable<TimelineCreatedEvent> _timelineCreated;
    private readonly IObservable<PermissionGrantedEvent> _onPermissionGranted;
    private readonly TimelineProvider _provider;
    /// <summary>
    /// Makes the check of _loaded and the runner call in StartSyncAsync and StopSyncAsync one step,
    /// so concurrent events cannot both pass the check.
    /// </summary>
    private readonly AsyncLock _asyncLock = new AsyncLock();
    /// <summary>
    /// Set only after the runner call returns, so a call that throws leaves the flag as it was.
    /// </summary>
    private bool _loaded;
    private IDisposable _timelineDeletedSubscription;
    private IDisposable _timelineCreatedSubscription;
    private IDisposable _permissionGrantedSubscription;

    public ServerTagTimelineSync(SyncOperationRunner syncOperationRunner, TimelineProvider provider,
        IObservable<TimelineDeletedEvent> timelineDeleted,
        IObservable<TimelineCreatedEvent> timelineCreated,
        IObservable<PermissionGrantedEvent> onPermissionGranted)
    {
        _syncOperationRunner = syncOperationRunner;
        _timelineDeleted = timelineDeleted;
        _timelineCreated = timelineCreated;
        _onPermissionGranted = onPermissionGranted;
        _provider = provider;
    }

    /// <summary>
    /// Events have no effect until this runs, since it creates the subscriptions. With no locations
    /// timeline yet, it returns a completed task and sync waits for a created event or a permission
    /// grant.
    /// </summary>
    public Task CanSyncAsync(CancellationToken cancellationToken)
    {
        // The locations change-log type filter keeps other timelines from toggling sync.
        _timelineDeletedSubscription = _timelineDeleted
            .Filter(ChangeLogSchemas.Locations.Type.Name)
            .SafeSubscribe(OnTimelineDeleted);
        _timelineCreatedSubscription = _timelineCreated
            .Filter(ChangeLogSchemas.Locations.Type.Name)
            .SafeSubscribe(HandleDataChange);
        _permissionGrantedSubscription = _onPermissionGranted
            .Where(e => e.Permission == Manifest.Permission.AccessFineLocation || e.Permission == Manifest.Permission.AccessCoarseLocation)
            .SafeSubscribe(HandleDataChange);

        if (_provider.LocationsTimeline == null)
            return Task.FromResult(true);
        return StartSyncAsync(cancellationToken);
    }

    [UsedImplicitly]
    private async void OnTimelineDeleted(TimelineDeletedEvent e)
    {
        await StopSyncAsync(CancellationToken.None);
    }

    [UsedImplicitly]
    private async void HandleDataChange(TimelineCreatedEvent e)
    {
        await StartSyncAsync(CancellationToken.None);
    }

    [UsedImplicitly]
    private async void HandleDataChange(PermissionGrantedEvent e)
    {
        await StartSyncAsync(CancellationToken.None);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        // The null checks make calling this twice, or before CanSyncAsync, dispose nothing extra.
        _timelineDeletedSubscription?.Dispose();
        _timelineDeletedSubscription = null;
        _timelineCreatedSubscription?.Dispose();
        _timelineCreatedSubscription = null;
        _permissionGrantedSubscription?.Dispose();
        _permissionGrantedSubscription = null;
        return StopSyncAsync(cancellationToken);
    }

    private async Task StartSyncAsync(CancellationToken cancellationToken)
    {
        using (await _asyncLock.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            // Example: a created event followed by a permission grant calls PostSyncAsync once.
            // The second finds _loaded true and returns.
            if (!_loaded)
            {
                await _syncOperationRunner.PostSyncAsync(cancellationToken).ConfigureAwait(false);
                _loaded = true;
            }
        }
    }

    private async Task StopSyncAsync(CancellationToken cancellationToken)
    {
        using (await _asyncLock.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            if (_loaded)
            {
                await _syncOperationRunner.SendSync(cancellationToken).ConfigureAwait(false);
                _loaded = false;
            }
        }
    }
}

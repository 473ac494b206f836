using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using CyveTor.Client.Common.EventDatabase.Locations;
using CyveTor.Places.Models;

/// <summary>
/// Records each event from four injected streams into the location event database while started.
/// </summary>
class LocationEventRecorder
{
	readonly IObservable<TrackingStartedEvent> trackingStarted;
	readonly IObservable<PositionDetectionEvent> positionDetected;
	readonly IObservable<PositionDetectionUnavailableEvent> positionDetectionUnavailable;
	readonly IObservable<ActivityDetectionEvent> activityDetected;
	/// <summary>
	/// Every received event, whatever its type, is written here.
	/// </summary>
	readonly LocationEventDatabase persistentTrackingStatus;

    /// <summary>
    /// Set by StartAsync and disposed by StopAsync, so StopAsync relies on StartAsync having run
    /// first.
    /// </summary>
    IDisposable trackingStartedSubscription;
    IDisposable activitySubscription;
    IDisposable positionDetectedSubscription;
    IDisposable positionDetectionUnavailableSubscription;

	public LocationEventRecorder(IObservable<TrackingStartedEvent> trackingStarted,
		IObservable<PositionDetectionEvent> positionDetected,
		IObservable<PositionDetectionUnavailableEvent> positionDetectionUnavailable,
		IObservable<ActivityDetectionEvent> activityDetected,
		LocationEventDatabase persistentTrackingStatus)
	{
		this.trackingStarted = trackingStarted;
		this.positionDetected = positionDetected;
		this.positionDetectionUnavailable = positionDetectionUnavailable;
		this.activityDetected = activityDetected;
		this.persistentTrackingStatus = persistentTrackingStatus;
	}

    public Task StartAsync(CancellationToken token)
    {
        // Each method group resolves to the WriteEvent overload that matches the stream's event
        // type.
        trackingStartedSubscription = trackingStarted.SafeSubscribe(WriteEvent);
        activitySubscription = activityDetected.SafeSubscribe(WriteEvent);
		positionDetectedSubscription = positionDetected.SafeSubscribe(WriteEvent);
		positionDetectionUnavailableSubscription = positionDetectionUnavailable.SafeSubscribe(WriteEvent);

        // Subscribing completes synchronously, so an already completed task is returned, and the
        // token is not consulted.
        return Task.FromResult(true);
    }

	public Task StopAsync(CancellationToken token)
	{
		// Disposing ends delivery from each stream, so no further events are written.
		trackingStartedSubscription.Dispose();

		activitySubscription.Dispose();
		positionDetectedSubscription.Dispose();
		positionDetectionUnavailableSubscription.Dispose();

		return Task.FromResult(true);
	}

	/// <summary>
	/// Each event starts its own write, which the stream does not await, and passes
	/// CancellationToken.None so the write does not depend on the start or stop tokens.
	/// </summary>
	async void WriteEvent(TrackingStartedEvent @event)
	{
		await persistentTrackingStatus.WriteEventAsync(@event, CancellationToken.None);
	}

	async void WriteEvent(PositionDetectionEvent @event)
	{
		await persistentTrackingStatus.WriteEventAsync(@event, CancellationToken.None);
	}

	async void WriteEvent(PositionDetectionUnavailableEvent @event)
	{
		await persistentTrackingStatus.WriteEventAsync(@event, CancellationToken.None);
	}

	async void WriteEvent(ActivityDetectionEvent @event)
	{
	    await persistentTrackingStatus.WriteEventAsync(@event, CancellationToken.None);
	}
}

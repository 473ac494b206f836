using System;
using Android.Views;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Monitors;
using CyveTor.Client.Common.Providers.TimelineSource;

namespace CyveTor.Client.Android.Providers.TimelineSource.LocalStoreTimelines
{
    /// <summary>
    /// Tracks when the device is in use (screen on) and publishes each period as a computer-usage activity.
    /// </summary>
    public class SystemEventTrackingService : IDisposable
    {
        private static readonly QueriedActivityIdentifier Active = new QueriedActivityIdentifier("active", "Active");

        private readonly IDisposable _subscription;
        private DateTime? _activeSince;

        public SystemEventTrackingService(QueryableLocalStoreTimelinePublisher publisher, IObservable<ScreenUsageChanged> screenUsageChanged)
        {
            _subscription = screenUsageChanged.SafeSubscribe(e =>
            {
                if (e.NewStatus == ScreenState.On)
                {
                    _activeSince = _activeSince ?? DateTime.UtcNow;
                }
                else if (_activeSince != null)
                {
                    publisher.Publish(new QueriedActivity("Active", Active, false, _activeSince.Value, DateTime.UtcNow));
                    _activeSince = null;
                }
            });
        }

        public void Dispose() => _subscription.Dispose();
    }
}

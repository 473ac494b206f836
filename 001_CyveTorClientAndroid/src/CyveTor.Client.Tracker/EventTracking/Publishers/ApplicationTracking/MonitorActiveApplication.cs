using System;

namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// Keeps the application that is in the foreground now.
    /// </summary>
    public class MonitorActiveApplication : IDisposable
    {
        private readonly IDisposable _subscription;

        public MonitorActiveApplication(IAndroidApplicationMonitor applicationMonitor)
        {
            _subscription = applicationMonitor.Observe().Subscribe(e => ActiveApplication = e.ActiveApplication);
        }

        public ActiveApplication ActiveApplication { get; private set; }

        public void Dispose() => _subscription.Dispose();
    }
}

using System;
using System.Reactive.Subjects;

namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    /// <summary>
    /// The foreground-application changes, as the accessibility handlers publish them (application tracking is switched off).
    /// </summary>
    public class AndroidApplicationMonitor : IAndroidApplicationMonitor
    {
        private readonly Subject<ApplicationChangedEvent> _applicationChanged = new Subject<ApplicationChangedEvent>();

        public IObservable<ApplicationChangedEvent> Observe() => _applicationChanged;
    }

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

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
}

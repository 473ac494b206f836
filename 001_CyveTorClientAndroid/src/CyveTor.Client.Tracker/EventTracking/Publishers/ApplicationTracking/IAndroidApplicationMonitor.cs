using System;

namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    public interface IAndroidApplicationMonitor
    {
        /// <summary>
        /// Callers subscribe to the returned sequence to receive application changes.
        /// </summary>
        IObservable<ApplicationChangedEvent> Observe();
    }
}

using System;

namespace CyveTor.Client.Synchronization
{
    /// <summary>
    /// How the synchronization of one server timeline went.
    /// </summary>
    public class SynchronizationStatusChanged
    {
        public SynchronizationStatusChanged(SettingsServerTimeline serverTimeline, SynchronizationStatusChangeType changeType, Exception exception)
        {
            ServerTimeline = serverTimeline;
            ChangeType = changeType;
            Exception = exception;
        }

        public SettingsServerTimeline ServerTimeline { get; }

        public SynchronizationStatusChangeType ChangeType { get; }

        public Exception Exception { get; }
    }
}

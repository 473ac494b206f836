using System;

namespace CyveTor.Client.Android.Synchronization.Events
{
    /// <summary>
    /// Represents a wrapper type over a <see cref="Oblatix.CyveTor.Client.Core.Synchronization.Event.SynchronizationStateChanged"></see>
    /// synchronization state changed event.
    /// </summary>
    public class SynchronizationStateChanged
    {
        /// <summary>
        /// Checks whether synchronization manager state is waiting on UI.
        /// </summary>
        public bool IsWaitingOnUserInterface { get; private set; }

        /// <summary>
        /// Checks whether synchronization manager completed a synchronization pass.
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Gets the exception that occurred in the synchronization manager if any.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="SynchronizationStateChanged"/>.
        /// </summary>
        public SynchronizationStateChanged(bool isWaitingOnUserInterface, bool isCompleted, Exception exception = null)
        {
            // The two flags are independent, so waiting-on-UI and completed may both be true or
            // both false. Exception defaults to null when omitted, and all values are fixed once
            // constructed.
            IsWaitingOnUserInterface = isWaitingOnUserInterface;
            IsCompleted = isCompleted;
            Exception = exception;
        }
    }
}

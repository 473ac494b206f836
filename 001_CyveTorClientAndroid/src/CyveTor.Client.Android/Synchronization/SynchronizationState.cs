namespace CyveTor.Client.Android.Synchronization
{
    public enum SynchronizationState
    {
        /// <summary>
        /// Unsynchronized is 0, the value of any default-initialized field.
        /// </summary>
        Unsynchronized,
        ProcessingRequest,
        WaitingForRequest
    }
}

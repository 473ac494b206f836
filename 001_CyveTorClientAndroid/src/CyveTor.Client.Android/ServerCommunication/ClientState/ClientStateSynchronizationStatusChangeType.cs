namespace CyveTor.Client.Android.ServerCommunication.ClientState
{
    public enum ClientStateSynchronizationStatusChangeType
    {
        /// <summary>
        /// Values are implicit, so inserting a member shifts all later ones.
        /// </summary>
        Started,
        Completed,
        Canceled,
        ErrorOccured
    }
}

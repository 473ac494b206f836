namespace CyveTor.Client.Synchronization
{
    public enum SynchronizationStatusChangeType
    {
        Started,
        Completed,
        Error
    }
}

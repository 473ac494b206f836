namespace CyveTor.Client.Synchronization
{
    public enum TimelineUpdateProtocol
    {
        ChangeLog,
        Legacy
    }
}

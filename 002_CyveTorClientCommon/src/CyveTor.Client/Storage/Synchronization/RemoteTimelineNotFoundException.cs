namespace CyveTor.Client.Storage.Synchronization
{
    public class RemoteTimelineNotFoundException : TimelineSynchronizationException
    {
        public RemoteTimelineNotFoundException(string timelineKey) : base("Server timeline " + timelineKey + " not found.")
        {
        }
    }
}

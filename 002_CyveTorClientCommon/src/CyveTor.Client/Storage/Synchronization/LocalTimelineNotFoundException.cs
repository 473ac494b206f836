namespace CyveTor.Client.Storage.Synchronization
{
    public class LocalTimelineNotFoundException : TimelineSynchronizationException
    {
        public LocalTimelineNotFoundException(string timelineKey) : base("Local timeline " + timelineKey + " not found.")
        {
        }
    }
}

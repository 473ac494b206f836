namespace CyveTor.Client.Tracker.EventTracking
{
    /// <summary>
    /// Publishes what the tracker records to the timelines.
    /// </summary>
    public interface IEventPublisher
    {
    }
}

using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;

namespace CyveTor.Client.Tracker.Storage.LocalStoreWriting
{
    /// <summary>
    /// The timeline properties that follow from changes being committed.
    /// </summary>
    public interface ICommitingPropertyUpdatesHandler
    {
        TimelinePropertyUpdates CreatePropertyUpdates(Timeline timeline, Change[] changes);
    }

    /// <summary>
    /// The values the tracker writes its groups and activities with: the names every timeline's entities share.
    /// </summary>
    public static class AndroidTrackerEntityKeys
    {
        public const string QueryId = EntityPropertyNames.Key;
        public const string Name = EntityPropertyNames.Name;
        public const string GroupEntityId = EntityPropertyNames.Id;
        public const string Color = EntityPropertyNames.Color;
    }
}

namespace CyveTor.Client.Tracker.EventTracking
{
    /// <summary>
    /// Publishes what the tracker records to the timelines.
    /// </summary>
    public interface IEventPublisher
    {
    }
}

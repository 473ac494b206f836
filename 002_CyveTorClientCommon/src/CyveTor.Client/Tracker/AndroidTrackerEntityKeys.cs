using Shared.Storage.Timelines.ChangeLogs;

namespace CyveTor.Client.Tracker.Storage.LocalStoreWriting
{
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

namespace Shared.Storage.Timelines
{
    using System.Collections.Generic;
    using Shared.Storage.Timelines.ChangeLogs.Schema;

    /// <summary>
    /// A timeline as stored at one moment: its keys, schema, properties and where its change log stands.
    /// A synchronized timeline has a private change log (the changes not yet committed by its master on the server).
    /// </summary>
    public class Timeline
    {
        private readonly RandomSequence _lastChangeId;

        public Timeline(string timelineKey, string publishKey, ChangeLogSchema schema, string environmentId, bool isSynchronized,
            int entityId, long version, IReadOnlyDictionary<string, TimelineProperty> properties, RandomSequence lastChangeId,
            RandomSequence lastCommittedChangeId, long? lastMasterChangeSequence)
        {
            TimelineKey = timelineKey;
            PublishKey = publishKey;
            Schema = schema;
            EnvironmentId = environmentId;
            EntityId = entityId;
            Timestamp = new RandomSequence(timelineKey, version);
            Properties = properties;
            _lastChangeId = lastChangeId;
            LastMasterChangeSequence = lastMasterChangeSequence;
            PrivateChangeLog = isSynchronized ? new PrivateChangeLog() : null;
            PublicChangeLog = new PublicChangeLog(lastCommittedChangeId);
        }

        public string TimelineKey { get; }

        /// <summary>The key the timeline is published (and reported) under; for a replica, its master's key.</summary>
        public string PublishKey { get; }

        public ChangeLogSchema Schema { get; }

        /// <summary>The environment the timeline belongs to.</summary>
        public string EnvironmentId { get; }

        /// <summary>The highest entity id this environment has given out in the timeline.</summary>
        public int EntityId { get; }

        public RandomSequence Timestamp { get; }

        public IReadOnlyDictionary<string, TimelineProperty> Properties { get; }

        public PrivateChangeLog PrivateChangeLog { get; }

        public PublicChangeLog PublicChangeLog { get; }

        /// <summary>The last sequence of the master's change log that synchronization has seen.</summary>
        public long? LastMasterChangeSequence { get; }

        public RandomSequence GetLastChangeId() => _lastChangeId;
    }
}

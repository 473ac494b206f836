namespace Shared.Storage.Timelines
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Oblatix.CyveTor.Shared.SystemInformation;

    using Shared.Storage.Timelines.ChangeLogs;
    using Shared.Storage.Timelines.ChangeLogs.Schema;

    /// <summary>
    /// A timeline as stored at one moment: its keys, schema, properties and where its change log stands.
    /// A synchronized timeline has a private change log (the changes not yet committed by its master on the server).
    /// </summary>
    public class Timeline
    {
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
            LastChangeId = lastChangeId;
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

        internal RandomSequence LastChangeId { get; }

        public RandomSequence GetLastChangeId() => LastChangeId;
    }

    public class PrivateChangeLog
    {
    }

    public class PublicChangeLog
    {
        public PublicChangeLog(RandomSequence lastCommittedChangeId)
        {
            CommitedRange = lastCommittedChangeId == null ? null : new ChangeRange(lastCommittedChangeId);
        }

        public ChangeRange CommitedRange { get; }
    }

    public class ChangeRange
    {
        public ChangeRange(RandomSequence to)
        {
            To = to;
        }

        public RandomSequence To { get; }
    }

    public class TimelineProperty
    {
        public TimelineProperty(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    /// <summary>
    /// Property values to set on a timeline; a null value removes the property.
    /// </summary>
    public class TimelinePropertyUpdates
    {
        public const string LastActivityEndUtcTimeProperty = "lastActivityEndUtcTime";

        private readonly Dictionary<string, string> _values;

        private TimelinePropertyUpdates(Dictionary<string, string> values)
        {
            _values = values;
        }

        /// <summary>
        /// The updates that follow from a commit: the end of the last activity written.
        /// </summary>
        public TimelinePropertyUpdates(DateTime? lastActivityEndUtcTime, DateTime? lastActivityStartUtcTime, long? lastChangeSequence)
            : this(new Dictionary<string, string>())
        {
            if (lastActivityEndUtcTime.HasValue)
            {
                _values[LastActivityEndUtcTimeProperty] = lastActivityEndUtcTime.Value.ToString("O", CultureInfo.InvariantCulture);
            }
        }

        public static TimelinePropertyUpdates Empty => new TimelinePropertyUpdates(new Dictionary<string, string>());

        public IReadOnlyDictionary<string, string> Values => _values;

        public TimelinePropertyUpdates Set(string name, string value, bool overwrite)
        {
            var values = new Dictionary<string, string>(_values);
            if (overwrite || !values.ContainsKey(name))
            {
                values[name] = value;
            }

            return new TimelinePropertyUpdates(values);
        }
    }

    /// <summary>
    /// What a new timeline is: a master of this device only, or a timeline synchronized with a master on the server.
    /// </summary>
    public class CreateTimeline
    {
        private CreateTimeline(string timelineKey, string publishKey, ChangeLogSchema schema, SystemEnvironment homeEnvironment, bool isSynchronized, long? lastMasterChangeSequence)
        {
            TimelineKey = timelineKey;
            PublishKey = publishKey;
            Schema = schema;
            HomeEnvironment = homeEnvironment;
            IsSynchronized = isSynchronized;
            LastMasterChangeSequence = lastMasterChangeSequence;
        }

        public string TimelineKey { get; }
        public string PublishKey { get; }
        public ChangeLogSchema Schema { get; }
        public SystemEnvironment HomeEnvironment { get; }
        public bool IsSynchronized { get; }
        public long? LastMasterChangeSequence { get; }

        public static CreateTimeline ClientMaster(string timelineKey, int entityId, string name, ChangeLogSchema schema, string publishKey, SystemEnvironment homeEnvironment)
        {
            return new CreateTimeline(timelineKey, publishKey ?? Guid.NewGuid().ToString(), schema, homeEnvironment, false, null);
        }

        public static CreateTimeline Replica(string timelineKey, SystemEnvironment masterEnvironment, int entityId, string name, ChangeLogSchema schema, string publishKey, SystemEnvironment homeEnvironment)
        {
            return new CreateTimeline(timelineKey, publishKey ?? Guid.NewGuid().ToString(), schema, homeEnvironment, true, null);
        }
    }

    /// <summary>
    /// A timeline was created (no timeline before), changed, or deleted (no timeline after).
    /// </summary>
    public class TimelineSavedEvent
    {
        public TimelineSavedEvent(Timeline timelineBeforeSave, Timeline timelineAfterSave)
        {
            TimelineBeforeSave = timelineBeforeSave;
            TimelineAfterSave = timelineAfterSave;
        }

        public Timeline TimelineBeforeSave { get; }

        public Timeline TimelineAfterSave { get; }
    }

    public class TimelineChanges
    {
        public TimelineChanges(Timeline timeline, Change[] changes)
        {
            Timeline = timeline;
            Changes = changes;
        }

        public Timeline Timeline { get; }

        public Change[] Changes { get; }
    }
}

namespace Shared.Storage.Timelines
{
    using System;

    using Oblatix.CyveTor.Shared.SystemInformation;

    using Shared.Storage.Timelines.ChangeLogs.Schema;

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
}

using Shared.Storage;

namespace CyveTor.Client.Storage.Synchronization
{
    /// <summary>
    /// Where a timeline's change log stands on one side: its key, whether that side is the timeline's home,
    /// and the last public change it has.
    /// </summary>
    public class TimelineSynchronizationState
    {
        public TimelineSynchronizationState(string timelineKey, bool isMaster, RandomSequence lastPublicChangeId, RandomSequence lastGarbageCollectedChangeId)
        {
            TimelineKey = timelineKey;
            IsMaster = isMaster;
            LastPublicChangeId = lastPublicChangeId;
            LastGarbageCollectedChangeId = lastGarbageCollectedChangeId;
        }

        public string TimelineKey { get; }

        public bool IsMaster { get; }

        public RandomSequence LastPublicChangeId { get; }

        public RandomSequence LastGarbageCollectedChangeId { get; }
    }
}

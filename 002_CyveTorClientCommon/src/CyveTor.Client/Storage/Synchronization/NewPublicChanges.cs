using Shared.Storage.Timelines.ChangeLogs;

namespace CyveTor.Client.Storage.Synchronization
{
    public class NewPublicChanges
    {
        public NewPublicChanges(TimelineSynchronizationState timelineSynchronizationState, Change[] changes)
        {
            TimelineSynchronizationState = timelineSynchronizationState;
            Changes = changes;
        }

        public TimelineSynchronizationState TimelineSynchronizationState { get; }

        public Change[] Changes { get; }
    }
}

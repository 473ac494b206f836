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
}

using Shared.Storage.Timelines;

namespace CyveTor.Client.Synchronization
{
    public static class LastMasterChangeSequenceHelper
    {
        /// <summary>The last sequence of the master's change log that synchronization has seen, if any.</summary>
        public static long? GetLastMasterChangeSequence(Timeline timeline) => timeline.LastMasterChangeSequence;
    }
}

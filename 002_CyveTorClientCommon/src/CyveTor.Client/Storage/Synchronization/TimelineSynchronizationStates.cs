namespace CyveTor.Client.Storage.Synchronization
{
    public class TimelineSynchronizationStates
    {
        public TimelineSynchronizationStates(TimelineSynchronizationState local, TimelineSynchronizationState remote)
        {
            Local = local;
            Remote = remote;
        }

        public TimelineSynchronizationState Local { get; }

        public TimelineSynchronizationState Remote { get; }
    }
}

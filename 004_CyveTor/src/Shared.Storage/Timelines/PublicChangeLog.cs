namespace Shared.Storage.Timelines
{
    public class PublicChangeLog
    {
        public PublicChangeLog(RandomSequence lastCommittedChangeId)
        {
            CommitedRange = lastCommittedChangeId == null ? null : new ChangeRange(lastCommittedChangeId);
        }

        public ChangeRange CommitedRange { get; }
    }
}

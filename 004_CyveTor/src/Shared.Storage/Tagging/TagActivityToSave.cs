namespace Shared.Storage.Tagging
{
    using Shared.Storage.Timelines.ChangeLogs;

    public class TagActivityToSave
    {
        public TagActivityToSave(int? activityId, string tagCombination, string notes, ActivityTimeInterval interval)
        {
            ActivityId = activityId;
            TagCombination = tagCombination;
            Notes = notes;
            Interval = interval;
        }

        public int? ActivityId { get; }
        public string TagCombination { get; }
        public string Notes { get; }
        public ActivityTimeInterval Interval { get; }
    }
}

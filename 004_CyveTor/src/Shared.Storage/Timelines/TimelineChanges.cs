namespace Shared.Storage.Timelines
{
    using Shared.Storage.Timelines.ChangeLogs;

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

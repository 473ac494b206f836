namespace Shared.Storage.Timelines
{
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
}

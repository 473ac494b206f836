namespace Shared.Storage.TimelineEntities
{
    using Shared.Storage.Timelines;

    public class TimelineEntityUpdateFeedbackResult
    {
        public TimelineEntityUpdateFeedbackResult(Timeline timeline, int[] updatedEntityIds)
        {
            Timeline = timeline;
            UpdatedEntityIds = updatedEntityIds;
        }

        public Timeline Timeline { get; }

        public int[] UpdatedEntityIds { get; }
    }
}

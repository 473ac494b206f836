namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public class TimelineDeletedEvent
    {
        private readonly TimelineInfo _timelineInfo;

        public TimelineInfo TimelineInfo
        {
            get { return _timelineInfo; }
        }

        public TimelineDeletedEvent(TimelineInfo timelineInfo)
        {
            _timelineInfo = timelineInfo;
        }
    }
}

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline
{
    public class TimelineCreatedEvent
    {
        private readonly TimelineInfo _timelineInfo;

        public TimelineInfo TimelineInfo
        {
            get { return _timelineInfo; }
        }

        public TimelineCreatedEvent(TimelineInfo timelineInfo)
        {
            _timelineInfo = timelineInfo;
        }
    }
}

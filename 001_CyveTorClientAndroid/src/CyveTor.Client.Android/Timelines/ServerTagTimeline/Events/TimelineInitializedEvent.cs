namespace CyveTor.Client.Android.Timelines.ServerTagTimeline.Events
{
    public class TimelineInitializedEvent
    {
        private readonly TimelineInfo _timelineInfo;

        public TimelineInfo TimelineInfo
        {
            get { return _timelineInfo; }
        }

        public TimelineInitializedEvent(TimelineInfo timelineInfo)
        {
            _timelineInfo = timelineInfo;
        }
    }
}

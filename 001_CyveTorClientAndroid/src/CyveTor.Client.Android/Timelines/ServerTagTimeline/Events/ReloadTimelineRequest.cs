using CyveTor.Client.Android.Timelines.Common;

namespace CyveTor.Client.Android.Timelines.ServerTagTimeline.Events
{
    public class ReloadTimelineRequest<T> where T: IActivityEntity
    {
    }
}

namespace CyveTor.Client.Android.Timelines.QueryableTimeline.Locations.Events
{
    /// <summary>
    /// Has no members, so only its type carries meaning.
    /// </summary>
    public class ReloadLocationsTimelineRequest
    {
    }
}

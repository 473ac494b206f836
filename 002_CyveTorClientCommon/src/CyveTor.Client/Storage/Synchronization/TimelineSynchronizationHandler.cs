using CyveTor.Client.Synchronization;

namespace CyveTor.Client.Storage.Synchronization
{
    /// <summary>
    /// What a synchronization reports as it goes: the timeline it is at and what happened to it.
    /// </summary>
    public class TimelineSynchronizationHandler
    {
        public TimelineSynchronizationHandler(SettingsServerTimeline serverTimeline)
        {
            ServerTimeline = serverTimeline;
        }

        public SettingsServerTimeline ServerTimeline { get; }
    }
}

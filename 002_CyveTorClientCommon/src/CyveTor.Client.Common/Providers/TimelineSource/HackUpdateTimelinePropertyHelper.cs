namespace CyveTor.Client.Common.Providers.TimelineSource
{
    public static class HackUpdateTimelinePropertyHelper
    {
        /// <summary>
        /// A timeline property can't be worked out before the timeline is synchronized: the update asks for synchronization.
        /// </summary>
        public static void Update(IQueryableTimelineUpdateState updateState)
        {
            updateState.SetRequiresSynchronization();
        }
    }
}

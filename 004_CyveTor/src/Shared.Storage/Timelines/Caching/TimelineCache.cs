namespace Shared.Storage.Timelines.Caching
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ITimelineCache
    {
        Task RefreshTimelineListIfStaleAsync(TimeSpan maximumAge, CancellationToken cancellationToken);
    }

    /// <summary>
    /// The list of timelines, read again when it is older than asked for.
    /// </summary>
    public class TimelineCache : ITimelineCache
    {
        private readonly ITimelineService _timelineService;
        private DateTime _refreshedUtc = DateTime.MinValue;

        public TimelineCache(ITimelineService timelineService)
        {
            _timelineService = timelineService;
        }

        public Timeline[] Timelines { get; private set; } = new Timeline[0];

        public async Task RefreshTimelineListIfStaleAsync(TimeSpan maximumAge, CancellationToken cancellationToken)
        {
            if (DateTime.UtcNow - _refreshedUtc < maximumAge)
            {
                return;
            }

            Timelines = await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);
            _refreshedUtc = DateTime.UtcNow;
        }
    }
}

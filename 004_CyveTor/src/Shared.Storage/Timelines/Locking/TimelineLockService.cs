namespace Shared.Storage.Timelines.Locking
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Oblatix.CyveTor.Shared;

    /// <summary>
    /// Locks timelines against other updates of the application while they are updated.
    /// </summary>
    public class TimelineLockService
    {
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _locks = new ConcurrentDictionary<string, SemaphoreSlim>();
        private readonly ITimelineService _timelineService;

        public TimelineLockService(ITimelineService timelineService)
        {
            _timelineService = timelineService;
        }

        public async Task<SingleTimelineLock> LockAndGetTimelineForUpdateAsync(string timelineKey, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var release = await LockTimelinesForUpdateAsync(new[] { timelineKey }, timeout, cancellationToken).ConfigureAwait(false);
            try
            {
                return new SingleTimelineLock(await _timelineService.GetTimelineAsync(timelineKey, cancellationToken).ConfigureAwait(false), release);
            }
            catch
            {
                release.Dispose();
                throw;
            }
        }

        public async Task<IDisposable> LockTimelinesForUpdateAsync(string[] timelineKeys, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var taken = new List<SemaphoreSlim>();
            var release = new Disposable(() => taken.ForEach(s => s.Release()));
            try
            {
                foreach (var key in timelineKeys.Distinct().OrderBy(k => k, StringComparer.Ordinal))
                {
                    var semaphore = _locks.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));
                    if (!await semaphore.WaitAsync(timeout, cancellationToken).ConfigureAwait(false))
                    {
                        throw new TimeoutException("Timeline " + key + " is locked by another update.");
                    }

                    taken.Add(semaphore);
                }

                return release;
            }
            catch
            {
                release.Dispose();
                throw;
            }
        }
    }

    /// <summary>
    /// A locked timeline, as it was when the lock was taken; disposing releases the lock.
    /// </summary>
    public class SingleTimelineLock : IDisposable
    {
        private readonly IDisposable _release;

        public SingleTimelineLock(Timeline timeline, IDisposable release)
        {
            Timeline = timeline;
            _release = release;
        }

        public Timeline Timeline { get; }

        public void Dispose() => _release.Dispose();
    }
}

namespace Oblatix.CyveTor.Shared.AsyncHelpers
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A lock that can be awaited; disposing what LockAsync returns releases it.
    /// </summary>
    public class AsyncLock
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public Task<IDisposable> LockAsync() => LockAsync(CancellationToken.None);

        public async Task<IDisposable> LockAsync(CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new Disposable(() => _semaphore.Release());
        }
    }
}

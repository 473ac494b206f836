namespace Oblatix.CyveTor.Shared.AsyncHelpers
{
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A queue whose consumer can wait asynchronously for the next item.
    /// </summary>
    public class AsyncQueue<T>
    {
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private readonly SemaphoreSlim _available = new SemaphoreSlim(0);

        public void Enqueue(T item)
        {
            _queue.Enqueue(item);
            _available.Release();
        }

        /// <summary>
        /// Waits until an item was enqueued since the last wait.
        /// </summary>
        public Task WaitAsync(CancellationToken cancellationToken) => _available.WaitAsync(cancellationToken);

        public bool TryDequeue(out T item) => _queue.TryDequeue(out item);

        public ConcurrentQueue<T> GetUnderlyingQueue() => _queue;
    }
}

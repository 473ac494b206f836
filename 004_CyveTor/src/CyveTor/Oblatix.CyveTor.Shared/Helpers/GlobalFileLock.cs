namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;

    /// <summary>
    /// A shared lock implementation using a file to lock a resource.
    /// </summary>
    public class GlobalFileLock : IDisposable
    {
        /// <summary>
        /// See <see cref="GlobalFileLock"/> used for <see cref="WaitHandles"/>.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> WaitHandles = new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// Instance of _filePath.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalFileLock"/> class.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public GlobalFileLock(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Locks file resource in specified time.
        /// </summary>
        /// <param name="timeout">Duration of the lock.</param>
        /// <returns>A structure that, when disposed, releases the lock.</returns>
        /// <exception cref="System.TimeoutException">Timeout waiting for file lock '" + _filePath + "'.</exception>
        public IDisposable Lock(TimeSpan timeout)
        {
            // The semaphores live in a static map keyed by the path's hash. All instances for the
            // same path in this process share one gate, and entries are never removed.
            SemaphoreSlim waitHandle = WaitHandles.GetOrAdd(HashHelper.GetHashAsBase64String(_filePath), _ => new SemaphoreSlim(1, 1));
            // SemaphoreSlim is not reentrant, so a second Lock on the same path from the holder
            // waits until the timeout.
            if (!waitHandle.Wait(timeout))
            {
                throw new TimeoutException("Timeout waiting for file lock '" + _filePath + "'.");
            }

            // The caller must dispose the result to free the path for other waiters.
            return new Disposable(() => waitHandle.Release());
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Oblatix.CyveTor.Shared.AsyncHelpers
{
    using System.Threading;
    using System.Threading.Tasks;

    public static class WaitHandleAsyncExtensions
    {
        /// <summary>
        /// Waits for the handle without blocking a thread; true when it was signalled within the timeout.
        /// </summary>
        public static Task<bool> WaitOneAsync(this WaitHandle waitHandle, System.TimeSpan timeout, CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var registration = ThreadPool.RegisterWaitForSingleObject(waitHandle, (state, timedOut) => completion.TrySetResult(!timedOut), null, timeout, true);
            var cancellation = cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken));
            completion.Task.ContinueWith(_ =>
            {
                registration.Unregister(null);
                cancellation.Dispose();
            }, TaskScheduler.Default);
            return completion.Task;
        }
    }
}

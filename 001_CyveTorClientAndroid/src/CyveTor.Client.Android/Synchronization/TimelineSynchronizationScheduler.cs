/*
 * Thin wrapper that asks the Android synchronization scheduler for a timeline-repair operation
 * with empty arguments.
 */
using System.Threading;
using CyveTor.Client.Storage;

namespace CyveTor.Client.Android.Synchronization
{
    public class TimelineSynchronizationScheduler
    {
        private readonly AndroidSynchronizationScheduler _synchronizationScheduler;

        public TimelineSynchronizationScheduler(AndroidSynchronizationScheduler androidSynchronizationScheduler)
        {
            _synchronizationScheduler = androidSynchronizationScheduler;
        }

        public void Schedule()
        {
            // Passes CancellationToken.None and returns nothing, so a caller can neither cancel
            // the request nor see its outcome.
            _synchronizationScheduler.ScheduleAndExecute(SynchronizationRequestOperation.TimelineRepair, PendingOperationArguments.Empty, CancellationToken.None);
        }
    }
}

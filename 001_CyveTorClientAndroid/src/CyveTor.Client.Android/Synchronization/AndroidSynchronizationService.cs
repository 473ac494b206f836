/*
 * Startup service whose start does nothing and reports success at once. On stop it asks the shared
 * Android scheduler to schedule and run an application-stop synchronization, then disposes that
 * scheduler.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using CyveTor.Client.Android.Synchronization;
using Oblatix.CyveTor.Shared.StartupServices;

namespace CyveTor.Client.Android.Synchronization
{
	public class AndroidSynchronizationService : IStartupService
	{
		private readonly AndroidSynchronizationScheduler _synchronizationScheduler;

		public AndroidSynchronizationService(AndroidSynchronizationScheduler synchronizationScheduler)
		{
			_synchronizationScheduler = synchronizationScheduler;
		}

		public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
		{
			return Task.FromResult(StartupServiceStartResult.Success);
		}

		public async Task StopAsync(CancellationToken cancellationToken)
		{
			try
			{
				await _synchronizationScheduler.ScheduleAndExecuteAsync(SynchronizationRequestOperation.ApplicationStop,
	cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				// Placed in finally so the scheduler is disposed even when the stop
				// synchronization throws or is cancelled.
				_synchronizationScheduler.Dispose();
			}
		}
	}
}

/*
 * WorkManager worker that, on each run, fetches the shared Android scheduler from the service
 * locator. It blocks its background thread until a run-synchronization request finishes, then
 * reports success.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Runtime;
using AndroidX.Work;
using CyveTor.Shared.Android.ServiceLocator;

namespace CyveTor.Client.Android.Synchronization
{
	public class SynchronizationJobWorker : Worker
	{
		public const string WorkName = "CyveTor.PeriodicSynchronization";

		public SynchronizationJobWorker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public SynchronizationJobWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
		{
		}

		public override Result DoWork()
		{
			ServiceLocator.Current.GetInstance<AndroidSynchronizationScheduler>()
				.ScheduleAndExecuteAsync(SynchronizationRequestOperation.RunSynchronization, CancellationToken.None).GetAwaiter().GetResult();
			// Reached only when the call returns; an exception from it propagates out of DoWork.
			return Result.InvokeSuccess();
		}
	}
}

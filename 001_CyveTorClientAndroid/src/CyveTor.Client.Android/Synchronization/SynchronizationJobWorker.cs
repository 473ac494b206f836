using System;
using Android.Content;
using Android.Runtime;
using AndroidX.Work;

namespace CyveTor.Client.Android.Synchronization
{
	public class SynchronizationJobWorker : Worker
	{
		public SynchronizationJobWorker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public SynchronizationJobWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
		{
		}
	}
}

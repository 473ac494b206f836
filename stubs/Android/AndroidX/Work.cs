// Stand-in for AndroidX.Work (WorkManager): unique periodic work is kept, and the host runs what is due when it
// says so, as WorkManager would once the work's constraints are met.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.StandIn;

namespace AndroidX.Work
{
    public enum NetworkType
    {
        NotRequired,
        Connected,
        Unmetered
    }

    public enum ExistingPeriodicWorkPolicy
    {
        Replace,
        Keep
    }

    public class WorkerParameters : Java.Lang.Object
    {
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        public class Result : Java.Lang.Object
        {
            Result(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Result InvokeSuccess() => new Result("Success");

            public override string ToString() => Name;
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        protected Worker(Context context, WorkerParameters workerParams)
        {
            ApplicationContext = context;
        }

        public Context ApplicationContext { get; }

        public abstract Result DoWork();
    }

    public class Constraints : Java.Lang.Object
    {
        public NetworkType RequiredNetworkType { get; private set; }

        /// <summary>Whether the device's network meets the constraints now.</summary>
        public bool AreMet()
        {
            var network = Device.ActiveNetwork;
            switch (RequiredNetworkType)
            {
                case NetworkType.Connected: return network != null && network.IsConnected;
                case NetworkType.Unmetered: return network != null && network.IsConnected && network.Type == Android.Net.ConnectivityType.Wifi;
                default: return true;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Constraints constraints = new Constraints();

            public Builder SetRequiredNetworkType(NetworkType networkType)
            {
                constraints.RequiredNetworkType = networkType;
                return this;
            }

            public Constraints Build() => constraints;
        }
    }

    public class PeriodicWorkRequest : Java.Lang.Object
    {
        public Type WorkerType { get; private set; }
        public TimeSpan RepeatInterval { get; private set; }
        public TimeSpan FlexInterval { get; private set; }
        public Constraints Constraints { get; private set; } = new Constraints();

        public class Builder : Java.Lang.Object
        {
            readonly PeriodicWorkRequest request = new PeriodicWorkRequest();

            public static Builder From<TWorker>(TimeSpan repeatInterval, TimeSpan flexInterval) where TWorker : ListenableWorker
            {
                var builder = new Builder();
                builder.request.WorkerType = typeof(TWorker);
                builder.request.RepeatInterval = repeatInterval;
                builder.request.FlexInterval = flexInterval;
                return builder;
            }

            public Builder SetConstraints(Constraints constraints)
            {
                request.Constraints = constraints;
                return this;
            }

            public PeriodicWorkRequest Build() => request;
        }
    }

    public class WorkManager : Java.Lang.Object
    {
        public static WorkManager Instance { get; } = new WorkManager();

        /// <summary>The unique periodic work, by name.</summary>
        public Dictionary<string, PeriodicWorkRequest> Enqueued { get; } = new Dictionary<string, PeriodicWorkRequest>();

        public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy existingPeriodicWorkPolicy, PeriodicWorkRequest periodicWork)
        {
            lock (Enqueued)
            {
                if (existingPeriodicWorkPolicy == ExistingPeriodicWorkPolicy.Keep && Enqueued.ContainsKey(uniqueWorkName))
                    return;
                Enqueued[uniqueWorkName] = periodicWork;
            }
        }

        /// <summary>Runs each enqueued work whose constraints are met, as WorkManager does when its period comes.</summary>
        public IEnumerable<(string Name, string Result)> RunDueWork(Context context)
        {
            KeyValuePair<string, PeriodicWorkRequest>[] work;
            lock (Enqueued) work = Enqueued.ToArray();
            foreach (var pair in work)
            {
                if (!pair.Value.Constraints.AreMet())
                {
                    yield return (pair.Key, "constraints not met");
                    continue;
                }
                var worker = (Worker)Activator.CreateInstance(pair.Value.WorkerType, context, new WorkerParameters());
                yield return (pair.Key, worker.DoWork().ToString());
            }
        }
    }
}

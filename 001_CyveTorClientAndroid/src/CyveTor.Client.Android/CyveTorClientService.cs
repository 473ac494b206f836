using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using AndroidX.Work;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.Logging.LogEntries;
using CyveTor.Client.Android.Stopwatch;
using CyveTor.Client.Android.Synchronization;
using CyveTor.Client.Synchronization;
using CyveTor.Shared.Android.ServiceLocator;

namespace CyveTor.Client.Android
{
    [Service(Name = "com.oblatix.cyvetor.CyveTorClientService", Label = "CyveTor Client Service", Permission = "android.permission.BIND_JOB_SERVICE", Exported = true)]
    [IntentFilter(new[] { "com.oblatix.cyvetor.cyvetorclientservice" })]
    public class CyveTorClientService : JobIntentService
    {
        private const string ScheduleSynchronizationAction = "oblatix.cyvetor.intervalSynchronization";
        private const string UpdateRestrictBackgroundDataAction = "com.oblatix.cyvetor.updateRestrictBackgroundData";
        private static readonly int JobId = ResourceArrays.GetInt(35);
        private readonly TimeSpan _defaultPeriodicWorkInterval = TimeSpan.FromHours(1);

        private bool keepServiceRunning;
        private IDisposable stopwatchStateChangedSubscription;

        public static void Invoke(Context context, Intent work)
        {
            EnqueueWork(context, Java.Lang.Class.FromType(typeof(CyveTorClientService)), JobId, work);
        }

        public static Intent CreateScheduleSynchronizationIntent(bool restrictBackgroundData, bool invalidateExistingWork = false)
        {
            var intent = new Intent(ScheduleSynchronizationAction);
            var data = new Bundle();
            data.PutBoolean("restrictBackgroundData", restrictBackgroundData);
            data.PutBoolean("invalidateExistingWork", invalidateExistingWork);
            intent.PutExtras(data);

            return intent;
        }

        protected override void OnHandleWork(Intent intent)
        {
            switch (intent.Action)
            {
                case ScheduleSynchronizationAction:
                    var synchronizationSettings = ServiceLocator.Current.GetInstance<GlobalAppSettings>().GetSnapshot().GetServer();
                    var syncIntervalInSeconds = synchronizationSettings?.SyncInterval ?? (int)_defaultPeriodicWorkInterval.TotalSeconds;

                    var restrictBackgroundData = intent.GetBooleanExtra("restrictBackgroundData", false);
                    var invalidateExistingWork = intent.GetBooleanExtra("invalidateExistingWork", false);
                    ScheduleSynchronizationWork(syncIntervalInSeconds, restrictBackgroundData, invalidateExistingWork);
                    break;
                default:
                    ApplicationLog.WriteInfo($"Unknown intent {intent.Action} to CyveTorClientService registered.");
                    break;
            }
        }

        public override bool OnStopCurrentWork()
        {
            return false;
        }

        public override void OnCreate()
        {
            base.OnCreate();
            ApplicationLog.WriteInfo(new ServiceCreatedLogEntry("CyveTorClientService"));

            var stopwatchController = ServiceLocator.Current.GetInstance<StopwatchController>();
            EnsureCorrectServiceState(stopwatchController.IsRunning);
            stopwatchStateChangedSubscription = stopwatchController.Observe().SafeSubscribe<IStopwatchSubjectEvent>(EnsureCorrectServiceState);
        }

        public override void OnDestroy()
        {
            stopwatchStateChangedSubscription?.Dispose();
            stopwatchStateChangedSubscription = null;
            base.OnDestroy();
        }

        private void EnsureCorrectServiceState(IStopwatchSubjectEvent stopwatchSubjectEvent)
        {
            EnsureCorrectServiceState(stopwatchSubjectEvent.IsActive);
        }

        public override void OnTaskRemoved(Intent rootIntent)
        {
            base.OnTaskRemoved(rootIntent);
            ApplicationLog.WriteShutdownInfo();
            if (keepServiceRunning)
            {
                RestartServiceAutomatically();
            }
        }

        private void EnsureCorrectServiceState(bool keepServiceRunning)
        {
            this.keepServiceRunning = keepServiceRunning;

            SetExactDelayedRepeatingAlarm(this.keepServiceRunning);
        }

        private void ScheduleSynchronizationWork(int syncIntervalInSeconds, bool restrictBackgroundData, bool invalidateExistingWork)
        {
            var networkType = restrictBackgroundData ? NetworkType.Unmetered : NetworkType.Connected;
            using var constraintsBuilder = new Constraints.Builder();
            using var constraints = constraintsBuilder
                .SetRequiredNetworkType(networkType)
                .Build();

            using var periodicWorkRequestBuilder = PeriodicWorkRequest.Builder.From<SynchronizationJobWorker>(TimeSpan.FromSeconds(syncIntervalInSeconds), TimeSpan.FromMinutes(15));
            using var periodicWorkRequest = periodicWorkRequestBuilder
                .SetConstraints(constraints)
                .Build();

            WorkManager.Instance.EnqueueUniquePeriodicWork(
                SynchronizationJobWorker.WorkName,
                invalidateExistingWork ? ExistingPeriodicWorkPolicy.Replace : ExistingPeriodicWorkPolicy.Keep,
                periodicWorkRequest);
        }

        private void RestartServiceAutomatically()
        {
            var alarmServiceIntent = new Intent(MonitorServiceWatchdogBroadcastReceiver.CyveTorServiceDetector);
            SendBroadcast(new Intent(MonitorServiceWatchdogBroadcastReceiver.CyveTorServiceDetector));
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application, 0, alarmServiceIntent, 0);
            AlarmManager alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
            alarmManager.Cancel(pendingIntent);
            alarmManager.Set(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + (long)TimeSpan.FromSeconds(1).TotalMilliseconds,
                pendingIntent);
        }

        private void SetExactDelayedRepeatingAlarm(bool value)
        {
            var alarmServiceIntent = new Intent(MonitorServiceWatchdogBroadcastReceiver.CyveTorServiceDetector);
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application, 1, alarmServiceIntent, 0);
            AlarmManager alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);

            alarmManager.Cancel(pendingIntent);
            if (value)
            {
                alarmManager.SetInexactRepeating(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime()  + (long) TimeSpan.FromMinutes(1).TotalMilliseconds,
                    (long) TimeSpan.FromMinutes(1).TotalMilliseconds, pendingIntent);
            }
        }

        protected override void Dispose(bool disposing)
        {
            var subscription = stopwatchStateChangedSubscription;
            if (subscription != null)
            {
                subscription.Dispose();
            }

            stopwatchStateChangedSubscription = null;

            base.Dispose(disposing);
        }
    }
}

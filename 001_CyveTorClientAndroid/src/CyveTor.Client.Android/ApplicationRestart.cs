using Android.App;
using Android.Content;
using Android.OS;
using Oblatix.CyveTor.Shared.Logging;
using CyveTor.Client.Android.Notifications.SystemNotifications;

namespace CyveTor.Client.Android
{
    public static class ApplicationRestart
    {
        /// <summary>
        /// Ends the app's process and has Android launch the app again a second later.
        /// </summary>
        public static void ForceRestartApplication(Context context, Intent intent)
        {
            ApplicationLog.WriteInfo($"Restarting the application after {intent.Action}");

            var launchIntent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            launchIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            var restartIntent = PendingIntent.GetActivity(context, SystemNotificationBuilder.PendingIntentIds.ForceRestart, launchIntent, PendingIntentFlags.CancelCurrent);

            var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            alarmManager.Set(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + 1000, restartIntent);

            Process.KillProcess(Process.MyPid());
        }
    }
}

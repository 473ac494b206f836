using Android.App;
using Android.Content;

namespace CyveTor.Client.Android
{
    /// <summary>
    /// Wakes the client service again when its watchdog alarm goes off while a stopwatch runs.
    /// </summary>
    [BroadcastReceiver]
    [IntentFilter(new[] { CyveTorServiceDetector })]
    public class MonitorServiceWatchdogBroadcastReceiver : BroadcastReceiver
    {
        public const string CyveTorServiceDetector = "com.oblatix.cyvetor.cyvetorServiceDetector";

        public override void OnReceive(Context context, Intent intent)
        {
            CyveTorClientService.Invoke(context, CyveTorClientService.CreateScheduleSynchronizationIntent(false));
        }
    }
}

/*
 * Manifest-declared receiver that restarts the application after the device finishes booting. It
 * passes the boot broadcast's context and intent to ApplicationRestart.ForceRestartApplication.
 */
using Android.Content;
using Oblatix.CyveTor.Shared.Logging;

namespace CyveTor.Client.Android.Monitors.BroadcastReceivers
{
    [global::Android.Content.BroadcastReceiver]
    [global::Android.App.IntentFilter(
        new[] { global::Android.Content.Intent.ActionBootCompleted },
        Categories = new[] { global::Android.Content.Intent.CategoryHome },
        Priority = (int)global::Android.Content.IntentFilterPriority.LowPriority)]
    public class BootCompletedReceiver : global::Android.Content.BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // The action check ignores any intent other than boot completed that reaches this
            // receiver.
            if (intent.Action == global::Android.Content.Intent.ActionBootCompleted)
            {
                ApplicationRestart.ForceRestartApplication(context, intent);
            }
        }
    }
}

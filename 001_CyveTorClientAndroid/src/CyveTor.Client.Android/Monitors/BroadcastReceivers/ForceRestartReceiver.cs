/*
 * Manifest-declared receiver for a custom force-restart action. When an intent with that action
 * arrives, it calls ApplicationRestart.ForceRestartApplication with the same context and intent.
 */
using Android.App;
using Android.Content;
using Oblatix.CyveTor.Shared.Logging;
using Microsoft.AppCenter.Crashes;
using System;
using Application = Android.App.Application;

namespace CyveTor.Client.Android.Monitors.BroadcastReceivers
{
    [global::Android.Content.BroadcastReceiver]
    [global::Android.App.IntentFilter(new[] { ForceRestartIntent })]
    public class ForceRestartReceiver : global::Android.Content.BroadcastReceiver
    {
        // This action string is used both in the intent filter and in the OnReceive check, so
        // senders must use exactly this value.
        public const string ForceRestartIntent =
            "com.oblatix.cyvetor.forceRestart";

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == ForceRestartIntent)
            {
                ApplicationRestart.ForceRestartApplication(context, intent);
            }
        }
    }
}

/*
 * Subscribes to an observable of manual crash-log events when constructed, and writes each event's
 * wrapped exception to the crash logger until the handler is disposed.
 */
using Oblatix.CyveTor.Shared;
using System;
using CyveTor.Client.Android.Helpers;

namespace CyveTor.Client.Android.Crashes
{
    public class ManualCrashLogEventHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public ManualCrashLogEventHandler(IObservable<ManualCrashLogException> manualCrashObservable)
        {
            _subscription = manualCrashObservable.SafeSubscribe(OnManualCrash);
        }

        private void OnManualCrash(ManualCrashLogException exception)
        {
            CrashLogger.SaveException(exception.Exception);
        }

        public void Dispose()
        {
            // Ending the subscription stops later events from being saved.
            _subscription.Dispose();
        }
    }
}

/*
 * Starts App Center with its crash service and hooks the Android, AppDomain and task-scheduler
 * unhandled-exception events so that each failure is written to the application log. SaveException
 * logs an exception and reports it as a handled error. Each call to
 * RegisterManagedExceptionHandling adds another set of handlers, so repeated calls log each
 * failure more than once.
 */
using System;
using System.Threading.Tasks;
using Android.Runtime;
using Oblatix.CyveTor.Shared.Logging;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Properties = CyveTor.Client.Android.Properties;

namespace CyveTor.Client.Android.Crashes
{
    public static class CrashLogger
    {
        public static void RegisterManagedExceptionHandling()
        {
            var appCenterToken = Properties.Resources.AppCenterToken;
            var services = new[]
            {
                typeof(Microsoft.AppCenter.Crashes.Crashes),
            };
            AppCenter.Start(appCenterToken, services);

            AndroidEnvironment.UnhandledExceptionRaiser += (_, e) =>
            {
                ApplicationLog.WriteError(e.Exception);
                // Marking the exception handled stops the Android runtime from ending the process;
                // the other two handlers only log.
                e.Handled = true;
            };

            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                ApplicationLog.WriteError(e.ExceptionObject);
            };
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                ApplicationLog.WriteError(e.Exception);
            };
        }

        public static void SaveException(Exception exception)
        {
            ApplicationLog.WriteError(exception);
            // TrackError sends the exception to App Center as a handled error rather than a crash.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
        }
    }
}

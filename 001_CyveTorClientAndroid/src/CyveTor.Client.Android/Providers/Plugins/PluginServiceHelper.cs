/*
 * Calls an Android plugin service through an intent and waits for its reply. GetAsync resolves the
 * plugin's service and builds an explicit intent. The intent carries the extra parameters and a
 * result receiver. GetAsync starts the service and then waits up to ten seconds on an event. The
 * receiver's callback passes the reply to the caller's handler, stores the parsed result and sets
 * that event. When several services match, the one with the highest version is chosen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.App;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Logging;
using Oblatix.CyveTor.Shared.AsyncHelpers;
using CyveTor.Plugins.Common;

namespace CyveTor.Client.Android.Providers.Plugins
{
    public static class PluginServiceHelper
    {
        /// <summary>
        /// Holds the state of one call, shared by GetAsync and the result receiver's callback.
        /// </summary>
        private sealed class ResponseWaiter<TResource>
        {
            public PluginServiceResult<TResource> Result;
            
            public IPluginServiceCallbackHandler Handler;
            public string PackageName;
            public string PackageAction;

            public ManualResetEvent ResetEvent;

            /// <summary>
            /// The result is stored before the event is set, so the waiting GetAsync sees it when
            /// it wakes.
            /// </summary>
            internal void HandleResponse(int resultCode, Bundle resultData)
            {
                Result = Handler.Handle<TResource>(PackageName, PackageAction, resultCode, resultData);
                ResetEvent.Set();
            }
        }
        
        public static async Task<PluginServiceResult<TResource>> GetAsync<TResource>(this IPluginServiceCallbackHandler handler, string packageName,
            string packageAction, IDictionary<string, object> extraParameters, CancellationToken cancellationToken)
        {
            var pluginServiceResultWatcher = new ResponseWaiter<TResource>();

            pluginServiceResultWatcher.Handler = handler;

            // Throws PluginNotInstalledException when no service handles this action in this
            // package.
            var pluginServiceInfo = ResolvePluginServiceInfoForAction(packageAction, packageName);
            
            var intent = CreatePluginActionIntent(packageAction, packageName);

            if (pluginServiceInfo == null)
            {
                throw new PluginNotInstalledException(packageName, packageAction);
            }
            
            // Setting the component makes the intent explicit, so it targets exactly the resolved
            // service.
            intent.SetComponent(new ComponentName(pluginServiceInfo.PackageName, pluginServiceInfo.ServiceName));

            pluginServiceResultWatcher.PackageName = packageName;
            pluginServiceResultWatcher.PackageAction = packageAction;
            
            var bundle = new Bundle();

            var resultReceiver = new PluginServiceResultReceiver(null, pluginServiceResultWatcher.HandleResponse);
                
            // The plugin sends its reply back through this receiver, which it finds under
            // ReceiverKey.
            bundle.PutParcelable(PluginServiceResultReceiver.ReceiverKey, resultReceiver);
            
            // Values are stored under their own bundle type when they are int, long, bool or
            // double. Any other value is stored as its ToString text. A nullable long that holds a
            // value is boxed as a long, so it takes the PutLong branch.
            foreach (var (key, value) in extraParameters)
            {
                switch (value)
                {
                    case int intValue:
                        bundle.PutInt(key, intValue);
                        break;
                    case long longValue:
                        bundle.PutLong(key, longValue);
                        break;
                    case bool boolValue:
                        bundle.PutBoolean(key, boolValue);
                        break;
                    case double doubleValue:
                        bundle.PutDouble(key, doubleValue);
                        break;
                    default:
                        bundle.PutString(key, value.ToString());
                        break;
                }
            } 
            
            intent.PutExtras(bundle);

            pluginServiceResultWatcher.Result = null;
            
            // The event must exist before the service starts, because HandleResponse sets it as
            // soon as the reply arrives.
            pluginServiceResultWatcher.ResetEvent = new ManualResetEvent(false);

            // From API 26 on, the service is started as a foreground service; older versions use
            // StartService.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Application.Context.StartForegroundService(intent);
            }
            else
            {
                Application.Context.StartService(intent);
            }

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            // If no reply comes within ten seconds, an error result wrapping a TimeoutException is
            // returned in place of a parsed result.
            if (await pluginServiceResultWatcher.ResetEvent.WaitOneAsync(TimeSpan.FromSeconds(10), cancellationToken).ConfigureAwait(false) == false)
            {
                return new PluginServiceResult(pluginServiceResultWatcher.PackageName, pluginServiceResultWatcher.PackageAction).WithError<TResource>(PluginServiceError.Create(new TimeoutException("Plugin service didn't receive results in that amount of time.")));
            }
            
            stopwatch.Stop();
            ApplicationLog.WriteInfo($"Plugin '{pluginServiceResultWatcher.PackageName}' action '{pluginServiceResultWatcher.PackageAction}' took {stopwatch.ElapsedMilliseconds}ms");
            
            // This is whatever the handler produced from the plugin's result code and data.
            return pluginServiceResultWatcher.Result;
        }

        /// <summary>
        /// Finds services that handle the action, optionally limited to one package, and returns
        /// the newest one or null if there is none.
        /// </summary>
        public static PluginServiceInfo ResolvePluginServiceInfoForAction(string packageAction, string packageName = null)
        {
            var intent = CreatePluginActionIntent(packageAction, packageName);
            
            var resolvedServicesInfo = Application.Context.PackageManager.QueryIntentServices(intent, PackageInfoFlags.MatchAll);

            return resolvedServicesInfo.Select((resolveInfo) =>
                {
                    try
                    {
                        var packageManager = Application.Context.PackageManager;
                        
                        // Services whose package can no longer be found raise
                        // NameNotFoundException and are dropped by the null filter below.
                        var packageInfo = packageManager.GetPackageInfo(resolveInfo?.ServiceInfo.ApplicationInfo?.PackageName, PackageInfoFlags.MatchAll);

                        return new PluginServiceInfo(resolveInfo?.ServiceInfo.Name,
                            packageInfo.PackageName,
                            packageInfo.SharedUserId, packageInfo.VersionName, 
                            packageInfo.VersionCode);
                    }
                    catch (global::Android.Content.PM.PackageManager.NameNotFoundException)
                    {
                        return null;
                    }
                }).Where(info => info != null).OrderByDescending(info => Version.TryParse(info.VersionName, out var version) ? version : null)
                .ThenByDescending(info => info.VersionCode).FirstOrDefault();
        }

        /// <summary>
        /// Builds an intent for the action, restricted to the package when one is given.
        /// </summary>
        private static Intent CreatePluginActionIntent(string action, string packageName = null)
        {
            var intent = new Intent(action);

            if (packageName != null)
            {
                intent.SetPackage(packageName);
            }
            
            return intent;
        }
    }
}

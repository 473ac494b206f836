// Stand-in for the Android device itself: the state that Android keeps for the app's process (its data
// folder, registered and manifest-declared broadcast receivers, sticky broadcasts, system services,
// notifications, alarms, enqueued work, content-provider rows, granted permissions, the log). The host
// program (stubs/AndroidHost) sets it up and delivers input through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    public static class Device
    {
        static readonly object SyncRoot = new object();
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly Dictionary<string, Intent> StickyIntents = new Dictionary<string, Intent>();
        static readonly List<string> log = new List<string>();

        /// <summary>The folder that holds the app's files and databases.</summary>
        public static string DataDir { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cyvetor-device");

        public static string PackageName { get; set; } = "com.oblatix.cyvetor";

        /// <summary>Assemblies whose [BroadcastReceiver] classes form the app's manifest.</summary>
        public static List<Assembly> ManifestAssemblies { get; } = new List<Assembly>();

        public static bool ScreenInteractive { get; set; } = true;

        /// <summary>The app's main thread.</summary>
        public static MainLooper MainLooper { get; } = new MainLooper();

        public static Net.NetworkInfo ActiveNetwork { get; set; } = new Net.NetworkInfo(Net.ConnectivityType.Wifi, true);

        public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();

        /// <summary>Services of other apps (plugins) by package name: what they do with the intents they are started with.</summary>
        public static Dictionary<string, Action<Intent>> ExternalServices { get; } = new Dictionary<string, Action<Intent>>();

        /// <summary>Intents the app's own services were started with, waiting for the host to run them.</summary>
        public static List<Intent> StartedServices { get; } = new List<Intent>();

        internal static ComponentName StartService(Intent intent)
        {
            var packageName = intent.Component?.PackageName ?? intent.Package;
            Action<Intent> service = null;
            lock (ExternalServices)
            {
                if (packageName != null)
                    ExternalServices.TryGetValue(packageName, out service);
            }
            if (service != null)
            {
                System.Threading.Tasks.Task.Run(() => service(intent));
                return intent.Component;
            }

            lock (StartedServices) StartedServices.Add(intent);
            return intent.Component;
        }

        /// <summary>The app asked Android to end its process; the host stops the app.</summary>
        public static event Action ProcessKilled;

        internal static void KillProcess() => ProcessKilled?.Invoke();

        /// <summary>Another device: nothing of the one before stays.</summary>
        public static void Reset()
        {
            EndProcess();
            Android.Support.V4.App.JobIntentService.DestroyAll();
            lock (SyncRoot) StickyIntents.Clear();
            lock (log) log.Clear();
            ProcessKilled = null;
            ActivityStarted = null;
            ScreenInteractive = true;
            ActiveNetwork = new Net.NetworkInfo(Net.ConnectivityType.Wifi, true);
            GrantedPermissions.Clear();
            ExternalServices.Clear();
            StartedServices.Clear();
            NotificationManager.Shown.Clear();
            AlarmManager.Alarms.Clear();
            AndroidX.Work.WorkManager.Instance.Enqueued.Clear();
            Android.Gms.Location.FusedLocationProviderClient.Requests.Clear();
            Android.Gms.Location.ActivityRecognitionClient.Requests.Clear();
            ContentResolver.CallLogRows.Clear();
            ContentResolver.ContactRows.Clear();
            Content.PM.PackageManager.Installed.Clear();
        }

        /// <summary>What ends with the app's process: the receivers it registered and its exception handlers.</summary>
        public static void EndProcess()
        {
            lock (SyncRoot) Receivers.Clear();
            Android.Runtime.AndroidEnvironment.RemoveHandlers();
        }

        /// <summary>An activity was started; the host starts the app for its launcher intent when the app is not running.</summary>
        public static event Action<Intent> ActivityStarted;

        internal static void StartActivity(Intent intent)
        {
            Log("activity started: " + intent);
            ActivityStarted?.Invoke(intent);
        }

        /// <summary>What Android.Util.Log was given, and what the host prints.</summary>
        public static event Action<string> Logged;

        public static void Log(string line)
        {
            lock (log) log.Add(line);
            Logged?.Invoke(line);
        }

        public static string[] LogLines()
        {
            lock (log) return log.ToArray();
        }

        internal static void Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            Intent sticky;
            lock (SyncRoot)
            {
                Receivers.Add((receiver, filter));
                sticky = filter.Actions.Select(a => StickyIntents.TryGetValue(a, out var i) ? i : null).FirstOrDefault(i => i != null);
            }
            if (sticky != null)
                receiver.OnReceive(Application.Context, sticky);
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (SyncRoot) Receivers.RemoveAll(r => ReferenceEquals(r.Receiver, receiver));
        }

        /// <summary>Sends a sticky broadcast: receivers registered later get it on registration.</summary>
        public static void SendStickyBroadcast(Intent intent)
        {
            lock (SyncRoot) StickyIntents[intent.Action] = intent;
            SendBroadcast(intent);
        }

        /// <summary>Delivers a broadcast to the receivers registered for its action, or to the receiver class it names.</summary>
        public static int SendBroadcast(Intent intent)
        {
            var targets = new List<BroadcastReceiver>();
            if (intent.ComponentType != null)
            {
                targets.Add((BroadcastReceiver)Activator.CreateInstance(intent.ComponentType));
            }
            else
            {
                lock (SyncRoot) targets.AddRange(Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).Select(r => r.Receiver));
                targets.AddRange(ManifestReceivers(intent.Action).Select(t => (BroadcastReceiver)Activator.CreateInstance(t)));
            }
            foreach (var receiver in targets)
                receiver.OnReceive(Application.Context, intent);
            return targets.Count;
        }

        static IEnumerable<Type> ManifestReceivers(string action)
        {
            return ManifestAssemblies
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                            && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                            && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
        }
    }
}

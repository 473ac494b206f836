// Stand-in for Android's side of the app's life: it starts the app's process (the [Application] class and its OnCreate)
// with a data folder, delivers broadcasts, location fixes, activity results, call-log and contact rows, granted
// permissions, due work and alarms, and makes the calls that the app's missing screens would make. One command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Location;
using Android.Net;
using Android.Provider;
using Android.Runtime;
using Android.StandIn;
using AndroidX.Work;
using CyveTor.Client.Android;
using CyveTor.Client.Android.Permissions;
using CyveTor.Client.Android.Permissions.Events;
using CyveTor.Client.Android.Timelines;
using CyveTor.Client.Android.Timelines.Common;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Locations;
using CyveTor.Client.Android.Timelines.ServerTagTimeline;
using CyveTor.Client.Licensing.Cloud;
using CyveTor.Client.Synchronization;
using CyveTor.Client.Tracker.EventTracking.ValueProviders;
using CyveTor.Client.Common.Providers.Poi;
using CyveTor.Shared.Android.ServiceLocator;
using Oblatix.CyveTor.Shared.AppSettings;

namespace CyveTor.StandIn.Host
{
    public sealed class AppHost
    {
        readonly string serverUrl;
        readonly System.Xml.Linq.XElement manifest = System.Xml.Linq.XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
        readonly List<KeyValuePair<string, string>> messages = new List<KeyValuePair<string, string>>();
        CyveTorApplication app;
        Task stopping = Task.CompletedTask;

        public AppHost(string dataFolder, string serverUrl)
        {
            this.serverUrl = serverUrl;
            Device.Reset();
            Device.PackageName = (string)manifest.Attribute("package");
            Device.DataDir = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(Device.DataDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Device.DataDir, ".config"));
            LoadDeviceState();
            if (!Device.ManifestAssemblies.Contains(typeof(CyveTorApplication).Assembly))
                Device.ManifestAssemblies.Add(typeof(CyveTorApplication).Assembly);
            Device.ProcessKilled += () => stopping = Task.Run(Stop);
            Device.ActivityStarted += intent =>
            {
                if (intent.Action == Intent.ActionMain && intent.Package == Device.PackageName && app == null)
                    stopping = stopping.ContinueWith(_ => Start());
            };
        }

        public bool IsRunning => app != null;

        /// <summary>What the device keeps across the app's restarts: granted permissions, call-log and contact rows.</summary>
        static string DeviceStateFile => Path.Combine(Device.DataDir, "device-state.json");

        static void LoadDeviceState()
        {
            if (!File.Exists(DeviceStateFile))
                return;
            var state = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(DeviceStateFile));
            Device.GrantedPermissions.UnionWith(state["Permissions"].ToObject<string[]>());
            ContentResolver.CallLogRows.AddRange(state["CallLog"].ToObject<List<Dictionary<string, object>>>());
            ContentResolver.ContactRows.AddRange(state["Contacts"].ToObject<List<Dictionary<string, object>>>());
        }

        static void SaveDeviceState()
        {
            File.WriteAllText(DeviceStateFile, Newtonsoft.Json.JsonConvert.SerializeObject(new { Permissions = Device.GrantedPermissions, CallLog = ContentResolver.CallLogRows, Contacts = ContentResolver.ContactRows }));
        }

        /// <summary>What Android does when the app's process starts: the app's Application class is created and told OnCreate.</summary>
        public void Start()
        {
            ConfigureServer();
            CyveTorApplication created = null;
            Device.MainLooper.Run(() =>
            {
                var type = typeof(CyveTorApplication).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                created = (CyveTorApplication)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                created.OnCreate();
            });
            app = created;
            app.Started.GetAwaiter().GetResult();
            Get<IObservable<CyveTor.Client.Android.Notifications.ApplicationNotifications.Events.NotificationMessagePublishedEvent>>()
                .Subscribe(e => { lock (messages) messages.Add(new KeyValuePair<string, string>(e.Notification.Id, e.Notification.Text)); });
            Get<IObservable<CyveTor.Client.Android.Notifications.ApplicationNotifications.Events.NotificationClearRequestEvent>>()
                .Subscribe(e => { lock (messages) messages.RemoveAll(m => m.Key == e.NotificationId); });
            // The app's trust screen (missing) shows a certificate that failed validation the first time it is reported.
            Get<CyveTor.Client.Android.SslCertificates.SslCertificateExceptionService>().Observe()
                .Subscribe(f => { if (f.IsNew) lock (messages) messages.Add(new KeyValuePair<string, string>("ssl:" + f.Thumbprint, $"certificate {f.Thumbprint} not trusted ({f.SslPolicyErrors}); trust it with: trust {f.Thumbprint}")); });
        }

        /// <summary>What Android does when the app's process ends; the app gets OnTerminate.</summary>
        public void Stop()
        {
            var stopping = app;
            if (stopping == null)
                return;
            app = null;
            Device.MainLooper.Run(stopping.OnTerminate);
            stopping.Stopped.GetAwaiter().GetResult();
            Android.Support.V4.App.JobIntentService.DestroyAll();
            Device.EndProcess();
        }

        /// <summary>The server the user set in the app's settings: written through the app's own settings.</summary>
        void ConfigureServer()
        {
            if (serverUrl == null)
                return;
            var settings = new GlobalAppSettings(Path.Combine(Device.DataDir, "settings.json"));
            if (settings.GetSnapshot().GetServer()?.Url == serverUrl)
                return;
            using (var updater = settings.GetUpdaterAsync(CancellationToken.None).GetAwaiter().GetResult())
            {
                updater.SetServer(new SettingsServer("CyveTor", serverUrl, null, null, null, null, null, null, null, false, SettingsServerType.Classic, ApproveServerTagsType.Always, null, null, false));
                updater.Update(AppSettingsNames.GoogleApiUrl, serverUrl);
                updater.CommitAsync(CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        static T Get<T>() => ServiceLocator.Current.GetInstance<T>();

        /// <summary>Runs one command; a stop or start the command set off has happened when it returns.</summary>
        public string Execute(string line)
        {
            stopping.GetAwaiter().GetResult();
            var result = Dispatch(line);
            stopping.GetAwaiter().GetResult();
            return result;
        }

        string Dispatch(string line)
        {
            var words = Split(line);
            if (words.Length == 0)
                return string.Empty;
            var args = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "broadcast": return Broadcast(args);
                case "location": return Location(args);
                case "unavailable": return $"delivered to {FusedLocationProviderClient.DeliverAvailability(false)} pending intents";
                case "activity": return Activity(args);
                case "call": return Call(args);
                case "contact": return Contact(args);
                case "grant": return Grant(args[0]);
                case "network": return Network(args[0]);
                case "screen": return Screen(args[0]);
                case "plugin": CallsPlugin.Install(); return "calls plugin installed";
                case "package": return Package(args);
                case "work": return string.Join(Environment.NewLine, WorkManager.Instance.RunDueWork(Application.Context).Select(w => $"{w.Name}: {w.Result}"));
                case "alarms": return Alarms();
                case "notifications": return Notifications();
                case "log": return string.Join(Environment.NewLine, Device.LogLines().Where(l => args.Length == 0 || l.Contains(args[0])).Reverse().Take(args.Length > 1 ? int.Parse(args[1]) : 20).Reverse());
                case "tracking": return Tracking(args[0], args[1]);
                case "tag": return Tag(args);
                case "history": return History(args[0], args.Length > 1 ? DateTime.Parse(args[1], CultureInfo.InvariantCulture) : DateTime.Today);
                case "rename": return Rename(int.Parse(args[0]), args[1]);
                case "license": return License(args);
                case "permissions": return Permissions();
                case "icon": return $"{Get<PoiIconCacheService>().LoadIconAsync(args[0], CancellationToken.None).GetAwaiter().GetResult()?.Length ?? 0} bytes";
                case "appinfo": return AppInfo(args[0]);
                case "idle": return Idle();
                case "messages": lock (messages) return messages.Count == 0 ? "no messages" : string.Join(Environment.NewLine, messages.Select(m => m.Value));
                case "trust": return Trust(args[0]);
                case "edit": Get<CyveTor.Client.Android.Stopwatch.StopwatchController>().EditStopwatchAsync(args[0], args.Length > 1 ? args[1] : null).GetAwaiter().GetResult(); return "stopwatch edited";
                case "mapbox": Get<CyveTor.Client.Android.Providers.Maps.MapboxMap.MapboxApi>().Configure(Application.Context); return $"Mapbox token '{Com.Mapbox.Mapboxsdk.Mapbox.AccessToken}', connected {Com.Mapbox.Mapboxsdk.Mapbox.Connected}";
                case "start": Start(); return "started";
                case "stop": Stop(); return "stopped";
                default: return "unknown command " + words[0];
            }
        }

        /// <summary>Waits while the app synchronizes, as a user waits for the spinner to stop.</summary>
        static string Idle()
        {
            var scheduler = Get<CyveTor.Client.Android.Synchronization.AndroidSynchronizationScheduler>();
            for (int i = 0, quiet = 0; i < 600 && quiet < 10; i++)
            {
                Thread.Sleep(100);
                quiet = scheduler.SynchronizationState == CyveTor.Client.Android.Synchronization.SynchronizationState.ProcessingRequest ? 0 : quiet + 1;
            }
            return "synchronization " + scheduler.SynchronizationState;
        }

        static string[] Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            var quoted = false;
            var hasQuotes = false;
            foreach (var c in line.Trim() + " ")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    hasQuotes = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (word.Length > 0 || hasQuotes)
                        words.Add(word.ToString());
                    word.Clear();
                    hasQuotes = false;
                }
                else
                    word.Append(c);
            }
            return words.ToArray();
        }

        static DateTime Time(string[] args, int index) => args.Length > index ? DateTime.Parse(args[index], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal) : DateTime.UtcNow;

        static long Millis(DateTime utc) => new DateTimeOffset(utc, TimeSpan.Zero).ToUnixTimeMilliseconds();

        string Broadcast(string[] args)
        {
            var intent = new Intent(args[0]);
            foreach (var extra in args.Skip(1).Select(a => a.Split('=', 2)))
                intent.PutExtra(extra[0], extra[1]);
            if (app == null)
                Start();
            var count = 0;
            Device.MainLooper.Run(() => count = Device.SendBroadcast(intent));
            return $"delivered to {count} receivers";
        }

        string Location(string[] args)
        {
            var location = new Android.Locations.Location("fused")
            {
                Latitude = double.Parse(args[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(args[1], CultureInfo.InvariantCulture),
                Accuracy = float.Parse(args[2], CultureInfo.InvariantCulture),
                Time = Millis(Time(args, 3))
            };
            var count = 0;
            Device.MainLooper.Run(() => count = FusedLocationProviderClient.Deliver(new[] { location }));
            return $"delivered to {count} pending intents";
        }

        static readonly Dictionary<string, int> ActivityTypes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "in_vehicle", DetectedActivity.InVehicle }, { "on_bicycle", DetectedActivity.OnBicycle }, { "on_foot", DetectedActivity.OnFoot },
            { "still", DetectedActivity.Still }, { "unknown", DetectedActivity.Unknown }, { "tilting", DetectedActivity.Tilting },
            { "walking", DetectedActivity.Walking }, { "running", DetectedActivity.Running }
        };

        /// <summary>activity [time] type=confidence ...</summary>
        string Activity(string[] args)
        {
            var timed = args.Length > 0 && !args[0].Contains('=');
            var activities = args.Skip(timed ? 1 : 0).Select(a => a.Split('=')).Select(p => new DetectedActivity(ActivityTypes[p[0]], int.Parse(p[1]))).ToList();
            var result = new ActivityRecognitionResult(activities, Millis(timed ? Time(args, 0) : DateTime.UtcNow), 0);
            var count = 0;
            Device.MainLooper.Run(() => count = ActivityRecognitionClient.Deliver(result));
            return $"delivered to {count} pending intents";
        }

        /// <summary>call number incoming|outgoing|missed start durationSeconds [name]</summary>
        static string Call(string[] args)
        {
            var row = new Dictionary<string, object>
            {
                { CallLog.Calls.Number, args[0] },
                { CallLog.Calls.NormalizedNumber, args[0] },
                { CallLog.Calls.Type, ((int)Enum.Parse<CallType>(args[1], true)).ToString(CultureInfo.InvariantCulture) },
                { CallLog.Calls.Date, Millis(Time(args, 2)) },
                { CallLog.Calls.Duration, int.Parse(args[3]) },
                { CallLog.Calls.CachedName, args.Length > 4 ? args[4] : null }
            };
            lock (ContentResolver.CallLogRows) ContentResolver.CallLogRows.Add(row);
            SaveDeviceState();
            return "call added";
        }

        static string Contact(string[] args)
        {
            lock (ContentResolver.ContactRows)
                ContentResolver.ContactRows.Add(new Dictionary<string, object> { { ContactsContract.PhoneLookup.InterfaceConsts.Id, ContentResolver.ContactRows.Count + 1 }, { ContactsContract.PhoneLookup.Number, args[0] }, { ContactsContract.PhoneLookup.DisplayName, args[1] } });
            SaveDeviceState();
            return "contact added";
        }

        /// <summary>The user grants a permission the manifest asks for (or an app op); the app's permission screen (missing) would publish the grant.</summary>
        string Grant(string permission)
        {
            System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
            if (permission.StartsWith("android.permission.") && manifest.Elements("uses-permission").All(p => (string)p.Attribute(android + "name") != permission))
                return permission + " is not in the app's manifest";
            Device.GrantedPermissions.Add(permission);
            SaveDeviceState();
            Get<IObserver<PermissionGrantedEvent>>().OnNext(new PermissionGrantedEvent(permission));
            return "granted " + permission;
        }

        static string Network(string kind)
        {
            Device.ActiveNetwork = kind == "none" ? new NetworkInfo(ConnectivityType.Wifi, false) : new NetworkInfo(kind == "wifi" ? ConnectivityType.Wifi : ConnectivityType.Mobile, true);
            var intent = new Intent(ConnectivityManager.ConnectivityAction);
            intent.PutExtra("networkInfo", Device.ActiveNetwork);
            Device.MainLooper.Run(() => Device.SendStickyBroadcast(intent));
            return "network " + kind;
        }

        static string Screen(string state)
        {
            Device.ScreenInteractive = state != "off";
            var action = state == "off" ? Intent.ActionScreenOff : state == "unlock" ? Intent.ActionUserPresent : Intent.ActionScreenOn;
            Device.MainLooper.Run(() => Device.SendBroadcast(new Intent(action)));
            return "screen " + state;
        }

        static string Package(string[] args)
        {
            var package = new PackageInfo { PackageName = args[0], VersionName = args[2], VersionCode = int.Parse(args[2].Split('.')[0]), ApplicationInfo = new ApplicationInfo { PackageName = args[0], Label = args[1], DataDir = "/data/data/" + args[0] } };
            lock (PackageManager.Installed) PackageManager.Installed[args[0]] = package;
            return "package installed";
        }

        /// <summary>Time passes until every alarm is due: each fires once.</summary>
        string Alarms()
        {
            List<(AlarmType Type, long TriggerAt, long Interval, PendingIntent Operation)> alarms;
            lock (AlarmManager.Alarms)
            {
                alarms = AlarmManager.Alarms.ToList();
                AlarmManager.Alarms.RemoveAll(a => a.Interval == 0);
            }
            foreach (var alarm in alarms)
            {
                if (app == null && alarm.Operation.Kind == "broadcast")
                    Start();
                Device.MainLooper.Run(() => alarm.Operation.Send());
                stopping.GetAwaiter().GetResult();
            }
            return string.Join(Environment.NewLine, alarms.Select(a => $"fired {a.Operation.Kind} {a.Operation.Intent.Action}{(a.Interval > 0 ? $" (repeats every {a.Interval / 1000}s)" : string.Empty)}"));
        }

        static string Notifications()
        {
            lock (NotificationManager.Shown)
                return NotificationManager.Shown.Count == 0 ? "no notifications" : string.Join(Environment.NewLine, NotificationManager.Shown.Select(n => $"{n.Key}: {n.Value}"));
        }

        /// <summary>The settings screen (missing) switches the tracking of locations or phone calls.</summary>
        static string Tracking(string what, string onOff)
        {
            Func<CancellationToken, Task> change = what == "locations"
                ? (onOff == "on" ? (Func<CancellationToken, Task>)Get<LocationsTimelineConfigurator>().StartTrackingAsync : Get<LocationsTimelineConfigurator>().StopTrackingAsync)
                : (onOff == "on" ? (Func<CancellationToken, Task>)Get<PhoneCallsTimelineConfigurator>().StartTrackingAsync : Get<PhoneCallsTimelineConfigurator>().StopTrackingAsync);
            change(CancellationToken.None).GetAwaiter().GetResult();
            return $"{what} tracking {onOff}";
        }

        /// <summary>tag save "tags" from to [notes] | tag delete id</summary>
        static string Tag(string[] args)
        {
            var repository = Get<ServerTagRepository>();
            if (args[0] == "delete")
                return repository.DeleteTagAsync(int.Parse(args[1]), CancellationToken.None).GetAwaiter().GetResult() == null ? "not deleted" : "deleted";
            var result = repository.SaveTagAsync(args[1], args.Length > 4 ? args[4] : null,
                DateTimeOffset.Parse(args[2], CultureInfo.InvariantCulture), DateTimeOffset.Parse(args[3], CultureInfo.InvariantCulture), CancellationToken.None).GetAwaiter().GetResult();
            return result == null ? "not saved" : "saved";
        }

        /// <summary>The history screens (missing): the activities of a day.</summary>
        static string History(string what, DateTime day)
        {
            string Line(IActivityEntity a, string text) => $"{a.ActivityId,4} {a.DisplayStartTime:HH:mm:ss}-{a.DisplayEndTime:HH:mm:ss} {text}";
            switch (what)
            {
                case "tags":
                    return string.Join(Environment.NewLine, Get<ServerTagRepository>().GetActivitiesAsync(day, day.AddDays(1), CancellationToken.None).GetAwaiter().GetResult()
                        .Select(a => Line(a, $"{a.DisplayName} {a.Color} {a.Notes}")));
                case "locations":
                    return string.Join(Environment.NewLine, Get<LocationsRepository>().GetActivitiesAsync(day, day.AddDays(1), CancellationToken.None).GetAwaiter().GetResult()
                        .Select(a => Line(a, $"{a.ActivityType} group {a.GroupId} {a.DisplayName}{(a.LocationSuggestion == null ? string.Empty : $" (suggestion: {a.LocationSuggestion.Name}, {a.LocationSuggestion.Vicinity})")}")));
                case "calls":
                    return string.Join(Environment.NewLine, Get<CallsRepository>().GetActivitiesAsync(day, day.AddDays(1), CancellationToken.None).GetAwaiter().GetResult()
                        .Select(a => Line(a, $"{a.CallType} {a.Number} {a.ContactName}")));
                default:
                    return "unknown history " + what;
            }
        }

        /// <summary>The trust screen (missing): the user trusts a certificate that failed validation.</summary>
        string Trust(string thumbprint)
        {
            Get<CyveTor.Client.Storage.SslCertificates.ISslCertificateExceptionDatabase>().SaveAsync(thumbprint, CancellationToken.None).GetAwaiter().GetResult();
            lock (messages) messages.RemoveAll(m => m.Key == "ssl:" + thumbprint);
            return "trusted " + thumbprint;
        }

        static string Rename(int groupId, string name)
        {
            var result = Get<LocationsRepository>().UpdatePlaceAsync(groupId, name, null, false, null, CancellationToken.None).GetAwaiter().GetResult();
            return "renamed groups " + string.Join(",", result.UpdatedEntityIds);
        }

        /// <summary>license show | save key token | delete</summary>
        static string License(string[] args)
        {
            var service = Get<ICloudLicenseService>();
            if (args[0] == "save")
                service.SaveLicense("CyveTor", args[1], args[2]);
            else if (args[0] == "delete")
                service.DeleteLicense();
            var current = Client.Licensing.License.Current;
            return current == null ? "no licence" : $"licence {current.LicenseKey}";
        }

        static string Permissions()
        {
            var manager = Get<PermissionManager>();
            var features = new[] { CyveTorFeature.Datalogger, CyveTorFeature.Places, CyveTorFeature.ActivityTracker };
            return string.Join(Environment.NewLine, features.Select(f => $"{f} ({manager.GetFeatureName(f)}): missing {string.Join(", ", manager.GetMissingPermissions(f))}")
                .Append($"usage stats: {(manager.GetUsageStatsPermission() ? "granted" : "not granted")}"));
        }

        static string AppInfo(string package)
        {
            var info = Get<AndroidApplicationInfoProvider>();
            var icons = Get<AndroidIconProvider>().GetIcons(package);
            return $"{info.GetApplicationName(package)} {info.GetApplicationVersion(package)} {info.GetApplicationDirectory(package)}; icons {icons?.Item1?.Length ?? 0}/{icons?.Item2?.Length ?? 0} bytes";
        }
    }
}

// Stand-in for Android.Content.Context: system services, broadcasts and package information of the app's process.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string PowerService = "power";
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";
        public const string AppOpsService = "appops";

        static readonly Dictionary<string, object> Services = new Dictionary<string, object>();

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => Device.PackageName;

        public virtual PM.PackageManager PackageManager => PM.PackageManager.Instance;

        public virtual Res.Resources Resources => Res.Resources.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Java.IO.File FilesDir => new Java.IO.File(Device.DataDir);

        public virtual PM.ApplicationInfo ApplicationInfo => new PM.ApplicationInfo { PackageName = Device.PackageName, DataDir = Device.DataDir, Label = "CyveTor" };

        public virtual object GetSystemService(string name)
        {
            lock (Services)
            {
                if (!Services.TryGetValue(name, out var service))
                {
                    service = CreateService(name);
                    Services[name] = service;
                }
                return service;
            }
        }

        static object CreateService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Net.ConnectivityManager();
                case PowerService: return new OS.PowerManager();
                case NotificationService: return new App.NotificationManager();
                case AlarmService: return new App.AlarmManager();
                case AppOpsService: return new App.AppOpsManager();
                default: throw new NotSupportedException(name);
            }
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.Register(receiver, filter);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Device.Unregister(receiver);
        }

        public virtual void SendBroadcast(Intent intent)
        {
            Device.SendBroadcast(intent);
        }

        public virtual ComponentName StartService(Intent intent)
        {
            return Device.StartService(intent);
        }

        public virtual ComponentName StartForegroundService(Intent intent)
        {
            return Device.StartService(intent);
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.StartActivity(intent);
        }
    }
}

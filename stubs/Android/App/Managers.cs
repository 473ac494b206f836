// Stand-in for the Android.App system services the app uses: notifications, alarms, pending intents and app ops.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4
    }

    public enum NotificationPriority
    {
        Low = -1,
        Default = 0,
        High = 1
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string SubText { get; set; }
        public bool Ongoing { get; set; }
        public List<(string Title, PendingIntent Intent)> Actions { get; } = new List<(string, PendingIntent)>();

        public override string ToString() => $"[{ChannelId}] {Title} | {Text} | {SubText}" + string.Concat(Actions.Select(a => $" [{a.Title}]"));
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>The notifications in the status bar, by id.</summary>
        public static Dictionary<int, Notification> Shown { get; } = new Dictionary<int, Notification>();

        public static event Action<int, Notification> Changed;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification)
        {
            lock (Shown) Shown[id] = notification;
            Changed?.Invoke(id, notification);
        }

        public void Cancel(int id)
        {
            lock (Shown) Shown.Remove(id);
            Changed?.Invoke(id, null);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(string kind, int requestCode, Intent intent)
        {
            Kind = kind;
            RequestCode = requestCode;
            Intent = intent;
        }

        public string Kind { get; }
        public int RequestCode { get; }
        public Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent("broadcast", requestCode, intent);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent("activity", requestCode, intent);

        /// <summary>What Android does when the pending intent fires: a copy of the intent, filled in with the extras given, goes to its target.</summary>
        public void Send(Android.OS.Bundle extras = null)
        {
            var intent = new Intent(Intent);
            if (extras != null)
                intent.PutExtras(extras);
            if (Kind == "broadcast")
                Device.SendBroadcast(intent);
            else
                Application.Context.StartActivity(intent);
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>The alarms set, with when they are next due (elapsed milliseconds) and how often they repeat.</summary>
        public static List<(AlarmType Type, long TriggerAt, long Interval, PendingIntent Operation)> Alarms { get; } = new List<(AlarmType, long, long, PendingIntent)>();

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Add(type, triggerAtMillis, 0, operation);

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Add(type, triggerAtMillis, intervalMillis, operation);

        public void Cancel(PendingIntent operation)
        {
            lock (Alarms) Alarms.RemoveAll(a => Same(a.Operation, operation));
        }

        static void Add(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            lock (Alarms)
            {
                Alarms.RemoveAll(a => Same(a.Operation, operation));
                Alarms.Add((type, triggerAtMillis, intervalMillis, operation));
            }
        }

        static bool Same(PendingIntent a, PendingIntent b) => a.RequestCode == b.RequestCode && a.Intent.Action == b.Intent.Action;
    }

    public enum AppOpsManagerMode
    {
        Allowed = 0,
        Ignored = 1,
        Errored = 2,
        Default = 3
    }

    public class AppOpsManager : Java.Lang.Object
    {
        public AppOpsManagerMode CheckOpNoThrow(string op, int uid, string packageName)
        {
            return Device.GrantedPermissions.Contains(op) ? AppOpsManagerMode.Allowed : AppOpsManagerMode.Default;
        }
    }
}

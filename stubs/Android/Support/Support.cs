// Stand-in for the Android support libraries (Xamarin.Android.Support.Compat / v7.AppCompat): NotificationCompat,
// JobIntentService, ContextCompat and AppCompatActivity.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Support.V4.App
{
    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetDeleteIntent(PendingIntent intent) => this;

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetSubText(string subText)
            {
                notification.SubText = subText;
                return this;
            }

            public Builder SetOngoing(bool ongoing)
            {
                notification.Ongoing = ongoing;
                return this;
            }

            public Builder AddAction(Action action)
            {
                notification.Actions.Add((action.Title, action.Intent));
                return this;
            }

            public Notification Build() => notification;
        }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Title = title;
                Intent = intent;
            }

            public string Title { get; }
            public PendingIntent Intent { get; }
        }
    }

    /// <summary>A service that handles enqueued work one intent at a time; Android creates it on the first work.</summary>
    public abstract class JobIntentService : Service
    {
        static readonly Dictionary<Type, JobIntentService> Running = new Dictionary<Type, JobIntentService>();

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work)
        {
            JobIntentService service;
            lock (Running)
            {
                if (!Running.TryGetValue(cls.Type, out service))
                {
                    service = (JobIntentService)Activator.CreateInstance(cls.Type);
                    service.OnCreate();
                    Running[cls.Type] = service;
                }
            }
            lock (service)
                service.OnHandleWork(work);
        }

        /// <summary>What Android does when the app's process ends: the running services are destroyed.</summary>
        public static void DestroyAll()
        {
            lock (Running)
            {
                foreach (var service in Running.Values)
                {
                    service.OnDestroy();
                    service.Dispose();
                }
                Running.Clear();
            }
        }

        protected abstract void OnHandleWork(Intent intent);

        public virtual bool OnStopCurrentWork() => true;
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Device.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Context
    {
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);
    }
}

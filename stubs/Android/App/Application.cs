// Stand-in for Android.App.Application, Service and the manifest attributes of Mono.Android.
using System;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; private set; } = new Context();

        public Application()
        {
            Context = this;
            Current = this;
        }

        internal static Application Current { get; private set; }

        /// <summary>The main thread's synchronization context.</summary>
        public static System.Threading.SynchronizationContext SynchronizationContext => Android.StandIn.Device.MainLooper;

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this()
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }
    }

    public abstract class Service : Context
    {
        public global::Android.App.Application Application => global::Android.App.Application.Current;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTaskRemoved(Intent rootIntent)
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public int Priority { get; set; }
    }
}

// Stand-in for Android.Content.Intent, IntentFilter, BroadcastReceiver and ComponentName.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTask = 0x00008000,
        ClearTop = 0x04000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
        public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
        public const string ActionUserPresent = "android.intent.action.USER_PRESENT";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryHome = "android.intent.category.HOME";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            ComponentType = type;
        }

        public Intent(Intent original)
        {
            Action = original.Action;
            Data = original.Data;
            Package = original.Package;
            Component = original.Component;
            ComponentType = original.ComponentType;
            Flags = original.Flags;
            Extras.PutAll(original.Extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Package { get; private set; }

        public ComponentName Component { get; private set; }

        /// <summary>The class an explicit intent is aimed at.</summary>
        public Type ComponentType { get; }

        public ActivityFlags Flags { get; private set; }

        public Bundle Extras { get; private set; } = new Bundle();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            Extras.PutAll(extras);
            return this;
        }

        Intent Put(string name, object value)
        {
            Extras.Put(name, value);
            return this;
        }

        public string GetStringExtra(string name) => Extras.GetString(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);

        public override string ToString() => $"Intent {{ act={Action} {Extras} }}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public List<string> Actions { get; } = new List<string>();

        public void AddAction(string action)
        {
            Actions.Add(action);
        }
    }

    public enum IntentFilterPriority
    {
        LowPriority = -1000,
        HighPriority = 1000
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defaultValue);
        string GetString(string key, string defaultValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }
}

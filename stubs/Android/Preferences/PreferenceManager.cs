// Stand-in for Android.Preferences.PreferenceManager: the default shared preferences, kept in a file in the app's data folder.
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Newtonsoft.Json;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new FileSharedPreferences();

        class FileSharedPreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            static readonly object SyncRoot = new object();
            Dictionary<string, object> values;

            static string FilePath => Path.Combine(Android.StandIn.Device.DataDir, "shared_prefs.json");

            Dictionary<string, object> Values
            {
                get
                {
                    lock (SyncRoot)
                        return values ?? (values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>());
                }
            }

            public bool GetBoolean(string key, bool defaultValue) => Values.TryGetValue(key, out var value) && value is bool b ? b : defaultValue;

            public string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var value) ? value?.ToString() : defaultValue;

            public ISharedPreferencesEditor Edit() => this;

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                Values[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                Values[key] = value;
                return this;
            }

            public bool Commit()
            {
                lock (SyncRoot)
                {
                    Directory.CreateDirectory(Android.StandIn.Device.DataDir);
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
                }
                return true;
            }

            public void Apply() => Commit();
        }
    }
}

// Stand-in for Android.OS.Bundle, IParcelable, Handler and ResultReceiver: a string-keyed bag of values, and a reply channel.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void Put(string key, object value) => values[key] = value;

        public void PutAll(Bundle other)
        {
            foreach (var pair in other.values)
                values[pair.Key] = pair.Value;
        }

        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutParcelable(string key, IParcelable value) => Put(key, value);

        public object Get(string key) => values.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public string GetString(string key) => Get(key)?.ToString();
        public long GetLong(string key, long defaultValue = 0) => Get(key) is long value ? value : Get(key) is int small ? small : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool value ? value : defaultValue;
        public double GetDouble(string key, double defaultValue = 0) => Get(key) is double value ? value : defaultValue;
        public Java.Lang.Object GetParcelable(string key) => Get(key) as Java.Lang.Object;

        public override string ToString() => "{" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}";
    }
}

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
    }

    /// <summary>Stand-in for Android.OS.ResultReceiver: the other side's Send reaches OnReceiveResult.</summary>
    public class ResultReceiver : Java.Lang.Object, IParcelable
    {
        public ResultReceiver(Handler handler)
        {
        }

        public void Send(int resultCode, Bundle resultData) => OnReceiveResult(resultCode, resultData);

        protected virtual void OnReceiveResult(int resultCode, Bundle resultData)
        {
        }
    }
}

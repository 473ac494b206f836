namespace Shared.Storage.Timelines.ChangeLogs
{
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The values of an entity after a change. Values that come back from storage as JSON are
    /// converted to the type they are asked for.
    /// </summary>
    public class EntityValues
    {
        private readonly Dictionary<string, object> _values;

        public EntityValues(IDictionary<string, object> values)
        {
            _values = new Dictionary<string, object>(values);
        }

        public IReadOnlyDictionary<string, object> Values => _values;

        public static EntityValues CreateNonNullValues(params KeyValuePair<string, object>[] values)
        {
            return new EntityValues(values.Where(v => v.Value != null).GroupBy(v => v.Key).ToDictionary(g => g.Key, g => g.Last().Value));
        }

        public T GetValue<T>(string key) => GetValueOrDefault(key, default(T));

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            return _values.TryGetValue(key, out var value) && value != null ? ConvertValue<T>(value) : defaultValue;
        }

        public T[] GetArrayOrDefault<T>(string key, T[] defaultValue) => GetValueOrDefault(key, defaultValue);

        public EntityValues AddOrReplaceWith(params KeyValuePair<string, object>[] values)
        {
            var result = new Dictionary<string, object>(_values);
            foreach (var value in values)
            {
                result[value.Key] = value.Value;
            }

            return new EntityValues(result);
        }

        private static T ConvertValue<T>(object value)
        {
            if (value is T typed)
            {
                return typed;
            }

            var token = value as JToken ?? JToken.FromObject(value);
            return typeof(T) == typeof(IDictionary<string, object>)
                ? (T)(object)token.ToObject<Dictionary<string, object>>()
                : token.ToObject<T>();
        }
    }
}

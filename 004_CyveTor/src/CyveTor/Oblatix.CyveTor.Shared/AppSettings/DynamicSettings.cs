namespace Oblatix.CyveTor.Shared.AppSettings
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Settings read from a settings file: JSON, or the XML of the legacy settings files.
    /// </summary>
    public class DynamicSettings
    {
        private readonly JObject _values;

        public DynamicSettings()
        {
            _values = new JObject();
        }

        public DynamicSettings(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                _values = new JObject();
            }
            else if (content.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                _values = JObject.Parse(JsonConvert.SerializeXNode(XDocument.Parse(content).Root, Formatting.None, true));
            }
            else
            {
                _values = JObject.Parse(content);
            }
        }

        public string[] GetAllRootKeys() => _values.Properties().Select(p => p.Name).ToArray();

        public object Get(string key) => _values[key];

        /// <summary>
        /// The values of a key as an array; a single value is an array of one.
        /// </summary>
        public T[] GetArray<T>(string key)
        {
            var token = _values[key];
            if (token == null || token.Type == JTokenType.Null)
            {
                return new T[0];
            }

            return token is JArray array ? array.ToObject<T[]>() : new[] { token.ToObject<T>() };
        }
    }

    /// <summary>
    /// A source of settings that tells its subscribers when its settings change.
    /// </summary>
    public interface IDynamicSettingsSource : IObservable<DynamicSettings>, IDisposable
    {
    }
}

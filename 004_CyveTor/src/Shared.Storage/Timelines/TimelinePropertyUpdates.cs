namespace Shared.Storage.Timelines
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Property values to set on a timeline; a null value removes the property.
    /// </summary>
    public class TimelinePropertyUpdates
    {
        public const string LastActivityEndUtcTimeProperty = "lastActivityEndUtcTime";

        private readonly Dictionary<string, string> _values;

        private TimelinePropertyUpdates(Dictionary<string, string> values)
        {
            _values = values;
        }

        /// <summary>
        /// The updates that follow from a commit: the end of the last activity written.
        /// </summary>
        public TimelinePropertyUpdates(DateTime? lastActivityEndUtcTime, DateTime? lastActivityStartUtcTime, long? lastChangeSequence)
            : this(new Dictionary<string, string>())
        {
            if (lastActivityEndUtcTime.HasValue)
            {
                _values[LastActivityEndUtcTimeProperty] = lastActivityEndUtcTime.Value.ToString("O", CultureInfo.InvariantCulture);
            }
        }

        public static TimelinePropertyUpdates Empty => new TimelinePropertyUpdates(new Dictionary<string, string>());

        public IReadOnlyDictionary<string, string> Values => _values;

        public TimelinePropertyUpdates Set(string name, string value, bool overwrite)
        {
            var values = new Dictionary<string, string>(_values);
            if (overwrite || !values.ContainsKey(name))
            {
                values[name] = value;
            }

            return new TimelinePropertyUpdates(values);
        }
    }
}

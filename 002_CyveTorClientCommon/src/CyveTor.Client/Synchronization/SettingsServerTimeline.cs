using System;

namespace CyveTor.Client.Synchronization
{
    /// <summary>
    /// A timeline of the schema that is synchronized with the server.
    /// </summary>
    public class SettingsServerTimeline : IEquatable<SettingsServerTimeline>
    {
        public SettingsServerTimeline(string schemaName, string home)
        {
            SchemaName = schemaName;
            Home = home;
        }

        public string SchemaName { get; }

        public string Home { get; }

        public bool Includes(string schemaName, string timelineHome) => string.Equals(SchemaName, schemaName, StringComparison.OrdinalIgnoreCase) && string.Equals(Home, timelineHome, StringComparison.OrdinalIgnoreCase);

        public bool Equals(SettingsServerTimeline other) => other != null && Includes(other.SchemaName, other.Home);

        public override bool Equals(object obj) => Equals(obj as SettingsServerTimeline);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(SchemaName ?? string.Empty);
    }
}

using System;
using Oblatix.CyveTor.Shared.AppSettings;

namespace CyveTor.Client.Timelines
{
    /// <summary>
    /// A timeline of the schema that the app keeps from what the device tracks.
    /// </summary>
    public class LocalStoreTimeline : IEquatable<LocalStoreTimeline>
    {
        public LocalStoreTimeline(string schemaName)
        {
            SchemaName = schemaName;
        }

        public string SchemaName { get; }

        public static LocalStoreTimeline Create(string schemaName) => new LocalStoreTimeline(schemaName);

        public bool Equals(LocalStoreTimeline other) => other != null && string.Equals(SchemaName, other.SchemaName, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as LocalStoreTimeline);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(SchemaName ?? string.Empty);
    }

    public static class LocalStoreTimelineSettingsExtensions
    {
        private const string SettingName = "localStore.timelines";

        public static LocalStoreTimeline[] GetLocalStoreTimelines(this IGlobalAppSettingsSnapshot snapshot) => snapshot.Get<LocalStoreTimeline[]>(SettingName) ?? new LocalStoreTimeline[0];

        public static void SetLocalStoreTimelines(this IGlobalAppSettingsUpdater updater, LocalStoreTimeline[] timelines) => updater.Update(SettingName, timelines);
    }
}

namespace Shared.Storage.Timelines.ChangeLogs
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Newtonsoft.Json.Linq;

    public enum EntityTypes
    {
        Group = 1,
        GroupList = 2,
        Activity = 3
    }

    /// <summary>
    /// The names of the values that the change logs of all timelines share.
    /// </summary>
    public static class EntityPropertyNames
    {
        /// <summary>The id of the group an activity belongs to.</summary>
        public const string Id = "GroupId";

        public const string Key = "GroupKey";
        public const string Name = "Name";
        public const string Notes = "Notes";
        public const string Color = "GroupColor";
        public const string SkipColor = "SkipGroupColor";
        public const string GroupListId = "GroupListId";
        public const string GroupIds = "GroupIds";
        public const string ReportGroupType = "ActivityReportGroupType";
        public const string ActivityTime = "ActivityTime";
        public const string Deleted = "Deleted";
    }

    public static class Fields
    {
        /// <summary>Separates the parts of one value, such as the latitude and longitude of a point.</summary>
        public const string InnerSeparator = ",";
    }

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

    /// <summary>
    /// One change of a timeline: the values an entity has from then on.
    /// </summary>
    public class Change
    {
        private Change(RandomSequence changeId, EntityTypes entityType, int entityId, EntityValues newValues)
        {
            ChangeId = changeId;
            EntityType = entityType;
            EntityId = entityId;
            NewValues = newValues;
        }

        public RandomSequence ChangeId { get; }

        public EntityTypes EntityType { get; }

        public int EntityId { get; }

        public EntityValues NewValues { get; }

        public bool IsDeletion => NewValues.GetValueOrDefault(EntityPropertyNames.Deleted, false);

        public static Change CreateNew(RandomSequence changeId, EntityTypes entityType, int entityId, EntityValues values) => new Change(changeId, entityType, entityId, values);

        public Change CreateUpdate(Func<RandomSequence> createChangeId, EntityValues newValues) => new Change(createChangeId(), EntityType, EntityId, newValues);
    }

    /// <summary>
    /// When an activity happened; stored in its values as its start and end with their offsets.
    /// </summary>
    public class ActivityTimeInterval
    {
        private ActivityTimeInterval(DateTimeOffset start, DateTimeOffset end)
        {
            Start = start;
            End = end;
        }

        public DateTimeOffset Start { get; }

        public DateTimeOffset End { get; }

        public DateTimeOffset StartLocal => Start.ToLocalTime();

        public static ActivityTimeInterval CreateValidOrNull(DateTimeOffset start, DateTimeOffset end) => start < end ? new ActivityTimeInterval(start, end) : null;

        public KeyValuePair<string, object> CreateFieldValue()
        {
            return new KeyValuePair<string, object>(EntityPropertyNames.ActivityTime, new[] { Start.ToString("o", CultureInfo.InvariantCulture), End.ToString("o", CultureInfo.InvariantCulture) });
        }

        internal static ActivityTimeInterval Read(EntityValues values)
        {
            var times = values.GetArrayOrDefault<string>(EntityPropertyNames.ActivityTime, null);
            return times == null ? null : new ActivityTimeInterval(Parse(times[0]), Parse(times[1]));
        }

        private static DateTimeOffset Parse(string value) => DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    public static class EntityValuesExtensions
    {
        public static ActivityTimeInterval GetActivityTimeInterval(this EntityValues values) => ActivityTimeInterval.Read(values);
    }
}

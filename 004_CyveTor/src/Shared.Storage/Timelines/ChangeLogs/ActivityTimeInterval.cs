namespace Shared.Storage.Timelines.ChangeLogs
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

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
}

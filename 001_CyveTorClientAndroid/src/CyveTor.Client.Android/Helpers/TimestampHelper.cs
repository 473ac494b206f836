/*
 * Converts a UTC DateTime to milliseconds since the Unix epoch.
 */
using System;

namespace CyveTor.Client.Android.Helpers
{
    public static class TimestampHelper
    {
        public static long UtcDateTimeToUnixTimeStampMs(this DateTime dateTime)
        {
            // Local or unspecified values throw rather than being converted, so callers must
            // convert to UTC first.
            if(dateTime.Kind != DateTimeKind.Utc)
                throw new ArgumentException(Android.Properties.Resources.CouldNotConvertUtcDateTimeToTimestampMessage);

            var difference = dateTime - _Epoch;
            // Example: one second after the epoch gives 1000.
            return Convert.ToInt64(difference.TotalMilliseconds);
        }

        private static readonly DateTime _Epoch = new DateTime(year: 1970, month: 1, day: 1, hour: 0, minute: 0, second: 0, kind: DateTimeKind.Utc);
    }
}

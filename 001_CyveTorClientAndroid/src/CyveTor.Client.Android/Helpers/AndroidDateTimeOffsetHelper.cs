/*
 * Rebuilds a DateTimeOffset that keeps the same wall-clock fields but carries a different offset,
 * so the instant it denotes shifts instead of being converted.
 */
using System;

namespace CyveTor.Client.Android.Helpers
{
    public static class AndroidDateTimeOffsetHelper
    {
        /// <summary>
        /// Pretend that the computer offset is something else.
        /// </summary>
        public static DateTimeOffset PretendOffset(this DateTimeOffset date, TimeSpan offset)
        {
            // Ticks below a millisecond are dropped. For example, 10:00 at +02:00 with offset
            // +00:00 gives 10:00 at +00:00, which is two hours later in absolute time.
            return new DateTimeOffset(date.Year, date.Month, date.Day,
                                      date.Hour, date.Minute, date.Second,
                                      date.Millisecond, offset);
        }
    }
}

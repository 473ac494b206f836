/*
 * Formats a DateTimeOffset with the .NET standard short-time and general short date-time patterns
 * of the current culture.
 */
using System;

namespace CyveTor.Client.Android.Helpers
{
    public static class DateTimeOffsetHelper
    {
        public static string ToShortTimeString(this DateTimeOffset dateTimeOffset)
        {
            return dateTimeOffset.ToString(@"t");
        }

        public static string ToShortDateTimeTimeString(this DateTimeOffset dateTimeOffset)
        {
            return dateTimeOffset.ToString(@"g");
        }
    }
}

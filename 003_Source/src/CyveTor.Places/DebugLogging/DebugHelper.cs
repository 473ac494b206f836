/*
 * Formats timestamps for debug logs as day.month.year and time with six fractional-second digits,
 * using the en-GB culture.
 */
using System;
using System.Globalization;

namespace CyveTor.Places.DebugLogging {
    public static class DebugHelper {
        private static string Format => "dd.MM.yyyy. HH:mm:ss:ffffff";

        public static string FormatLogDateTimeString(this DateTime dateTime) {
            return dateTime.ToString(
                Format,
                CultureInfo.GetCultureInfo("en-GB"));
        }
    }
}

/*
 * Renders a TimeSpan as its two largest units with localized unit suffixes.
 */
using System;
using CyveTor.Client.Android.Properties;

namespace CyveTor.Client.Android.Helpers
{
    public static class TimeSpanHelper
    {
        public static string ToShortLocalizedString(this TimeSpan timeSpan, bool showSecondsWhenAboveMinute=false)
        {
            // Days drop minutes: 1 day 3 h 40 min shows only days and hours.
            if (timeSpan.TotalDays >= 1)
                return $"{timeSpan.Days}{Resources.Days} {timeSpan.Hours}{Resources.Hours}";

            if (timeSpan.TotalHours >= 1)
                return $"{timeSpan.Hours}{Resources.Hours} {timeSpan.Minutes}{Resources.Minutes}";

            // Example: 5 min 20 s gives minutes only by default, or minutes and seconds when
            // showSecondsWhenAboveMinute is true.
            if(!showSecondsWhenAboveMinute && timeSpan.Minutes > 1)
                return $"{timeSpan.Minutes}{Resources.Minutes}";

            return $"{timeSpan.Minutes}{Resources.Minutes} {timeSpan.Seconds}{Resources.Seconds}";
        }
    }
}

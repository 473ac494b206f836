/*
 * Formats dates and times with the device's Android date and time formats rather than .NET culture
 * patterns. Each value is converted to epoch milliseconds and wrapped in a java.util.Date.
 */
using System;
using Android.App;
using Java.Text;
using Java.Util;

namespace CyveTor.Client.Android.Helpers
{
    public static class DeviceDateTimeLocaleHelper
    {
        public static string ToDeviceShortDateFormat(this DateTimeOffset inputDateTimeOffset)
        {
            // Takes the local calendar date at midnight, so the time of day never affects the
            // shown date.
            return ToDeviceShortDateFormat(inputDateTimeOffset.LocalDateTime.Date, DateTimeKind.Local);
        }

        public static string ToDeviceShortDateFormat(this DateTime inputDateTime, DateTimeKind dateTimeKind = DateTimeKind.Local)
        {
            DateFormat format = global::Android.Text.Format.DateFormat.GetDateFormat(global::Android.App.Application.Context);

            var date = new Date(inputDateTime.DateTimeToUnixTime(dateTimeKind));
            // The Java Date is disposed after formatting to release its Java-side object.
            using (date)
                return format.Format(date);
        }

        public static string ToDeviceTimeFormat(this DateTimeOffset inputDateTimeOffset)
        {
            return ToDeviceTimeFormat(inputDateTimeOffset.LocalDateTime, DateTimeKind.Local);
        }

        public static string ToDeviceTimeFormat(this DateTime inputDateTime, DateTimeKind dateTimeKind = DateTimeKind.Local)
        {
            DateFormat format = global::Android.Text.Format.DateFormat.GetTimeFormat(global::Android.App.Application.Context);

            var date = new Date(inputDateTime.DateTimeToUnixTime(dateTimeKind));
            using (date)
                return format.Format(date);
        }

        public static long DateTimeToUnixTime(this DateTime date, DateTimeKind dateTimeKind = DateTimeKind.Local)
        {
            // SpecifyKind only relabels the value; with Local, ToUniversalTime then shifts it by
            // the device's offset.
            DateTime unspecifiedTime = DateTime.SpecifyKind(date, dateTimeKind);
            var startTime = new DateTime(year: 1970, month: 1, day: 1, hour: 0, minute: 0, second: 0, kind: DateTimeKind.Utc);
            var difference = unspecifiedTime.ToUniversalTime() - startTime;
            // Rounds to whole seconds before scaling, so milliseconds are lost: a value 1.6
            // seconds after the epoch gives TotalSeconds 1.6, rounded to 2, returning 2000.
            return Convert.ToInt64(difference.TotalSeconds) * 1000;
        }
    }
}

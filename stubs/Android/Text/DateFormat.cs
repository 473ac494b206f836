// Stand-in for Android.Text.Format.DateFormat: the device's date and time formats, from the current culture.
using System.Globalization;
using Android.Content;

namespace Android.Text.Format
{
    public static class DateFormat
    {
        public static Java.Text.DateFormat GetDateFormat(Context context) => new Java.Text.DateFormat(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);

        public static Java.Text.DateFormat GetTimeFormat(Context context) => new Java.Text.DateFormat(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
    }
}

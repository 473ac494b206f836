using System;

namespace CyveTor.Client.Android
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The UTC time of an Android timestamp (milliseconds since 1970).
        /// </summary>
        public static DateTime FromUnixMilliseconds(this long unixMilliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(unixMilliseconds).UtcDateTime;
        }
    }
}

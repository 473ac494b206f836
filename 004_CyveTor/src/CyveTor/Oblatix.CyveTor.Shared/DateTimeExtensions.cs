namespace Oblatix.CyveTor.Shared
{
    using System;

    public static class DateTimeExtensions
    {
        public static long ToUnixMilliseconds(this DateTime dateTime) => new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeMilliseconds();

        public static DateTime UnixMillisecondsToLocalTime(this long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
    }
}

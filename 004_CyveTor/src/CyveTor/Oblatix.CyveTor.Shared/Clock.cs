namespace Oblatix.CyveTor.Shared
{
    using System;

    /// <summary>
    /// The application's clock; tests and the host may replace it.
    /// </summary>
    public static class Clock
    {
        public static Func<DateTimeOffset> Now = () => DateTimeOffset.Now;

        public static Func<DateTime> DateTimeUtcNow = () => Now().UtcDateTime;
    }
}

namespace Oblatix.CyveTor.Shared.ObservableClocks
{
    using System;

    public static class DateTimeOffsetExtensions
    {
        public static DateTimeOffset RemoveMilliseconds(this DateTimeOffset time)
        {
            return new DateTimeOffset(time.Ticks - time.Ticks % TimeSpan.TicksPerSecond, time.Offset);
        }
    }
}

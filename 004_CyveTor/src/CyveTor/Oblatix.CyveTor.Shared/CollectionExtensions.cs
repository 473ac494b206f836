namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CollectionExtensions
    {
        public static void Each<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToArray())
            {
                collection.Remove(item);
            }
        }

        /// <summary>
        /// Whether both hold the same items in the same order.
        /// </summary>
        public static bool IsEquivalentTo<T>(this IEnumerable<T> items, IEnumerable<T> other)
        {
            return other != null && items.SequenceEqual(other);
        }
    }

    public static class StringExtensions
    {
        public static bool IsAnyOf(this string value, StringComparer comparer, params string[] values) => values.Contains(value, comparer);

        public static bool IsAnyOfIgnoringCase(this string value, params string[] values) => value.IsAnyOf(StringComparer.OrdinalIgnoreCase, values);

        public static bool EqualsIgnoringCase(this string value, string other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
    }

    public static class ObjectExtensions
    {
        public static T ConvertTo<T>(this object value) => (T)value;
    }

    public static class DateTimeExtensions
    {
        public static long ToUnixMilliseconds(this DateTime dateTime) => new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeMilliseconds();

        public static DateTime UnixMillisecondsToLocalTime(this long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
    }

    public static class WaitHandleExtensions
    {
        /// <summary>
        /// Sets the event unless it was disposed already.
        /// </summary>
        public static void SafeSet(this System.Threading.EventWaitHandle waitHandle)
        {
            try
            {
                waitHandle.Set();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}

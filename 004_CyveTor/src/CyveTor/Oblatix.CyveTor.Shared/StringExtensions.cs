namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.Linq;

    public static class StringExtensions
    {
        public static bool IsAnyOf(this string value, StringComparer comparer, params string[] values) => values.Contains(value, comparer);

        public static bool IsAnyOfIgnoringCase(this string value, params string[] values) => value.IsAnyOf(StringComparer.OrdinalIgnoreCase, values);

        public static bool EqualsIgnoringCase(this string value, string other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
    }
}

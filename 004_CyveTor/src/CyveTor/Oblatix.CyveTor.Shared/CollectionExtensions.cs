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
}

/*
 * LINQ-style helpers that run an action on each item or leave out the items equal to one value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Commons
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Runs at once; an exception from action stops the loop and propagates.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// The items without those equal to the given one.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> items, T item)
        {
            // Lazy: items are read only when the result is enumerated, and
            // EqualityComparer<T>.Default treats two nulls as equal.
            return items.Where(x => !EqualityComparer<T>.Default.Equals(x, item));
        }
    }
}

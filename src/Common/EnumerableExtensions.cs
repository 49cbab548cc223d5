/*
 * Adds a List extension that appends the given elements in order.
 */
using System.Collections.Generic;

namespace RalsaTia.Common {
    public static class EnumerableExtensions {
        public static void InitItems<T>(this List<T> sourceList, params T[] elements) {
            sourceList.AddRange(elements);
        }
    }
}

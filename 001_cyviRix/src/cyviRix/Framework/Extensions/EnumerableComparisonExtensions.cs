using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Framework
{
    /// <summary>
    /// Except, Intersect and Distinct with the equality given as a lambda (s, t) => ...: the items of the first sequence that
    /// match no item (Except) or some item (Intersect) of the second, in their order.
    /// </summary>
    public static class EnumerableComparisonExtensions
    {
        public static IEnumerable<T> Except<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equals)
        {
            List<T> others = second.ToList();
            return first.Where(s => !others.Any(t => equals(s, t)));
        }

        public static IEnumerable<T> Intersect<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equals)
        {
            List<T> others = second.ToList();
            return first.Where(s => others.Any(t => equals(s, t)));
        }

        /// <summary>The items, each kept only when no earlier kept item equals it.</summary>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
        {
            List<T> kept = new List<T>();
            foreach (T item in source)
            {
                if (!kept.Any(k => equals(k, item)))
                {
                    kept.Add(item);
                }
            }
            return kept;
        }
    }
}

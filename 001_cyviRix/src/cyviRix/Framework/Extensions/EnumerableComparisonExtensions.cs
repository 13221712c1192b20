using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Framework
{
    /// <summary>
    /// Except and Intersect with the equality given as a lambda (s, t) => ...: the items of the first sequence that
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
    }
}

using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.CommonFramework
{
    /// <summary>
    /// Sequence helpers that take the equality test as a lambda, for the callers that import this namespace; the
    /// logic is cyviRix.Framework.EnumerableComparisonExtensions'.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Keeps the first item of each group of items that <paramref name="equals"/> calls equal, in
        /// the order of the source.
        /// </summary>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
        {
            return cyviRix.Framework.EnumerableComparisonExtensions.Distinct(source, equals);
        }
    }
}

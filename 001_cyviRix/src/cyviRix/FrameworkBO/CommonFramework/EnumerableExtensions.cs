using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.CommonFramework
{
    /// <summary>
    /// Sequence helpers that take the equality test as a lambda.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Keeps the first item of each group of items that <paramref name="equals"/> calls equal, in
        /// the order of the source.
        /// </summary>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
        {
            var kept = new List<T>();
            foreach (var item in source)
            {
                if (!kept.Any(k => equals(k, item)))
                {
                    kept.Add(item);
                    yield return item;
                }
            }
        }
    }
}

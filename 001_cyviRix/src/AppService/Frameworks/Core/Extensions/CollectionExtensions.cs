/*
 * Small helpers for lists, sequences and dictionaries that tolerate null inputs or take a faster
 * path.
 */
using System.Collections.Generic;

namespace AppService.Frameworks.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            // A List<T> adds the whole range in one call. Other lists get one Add per item, which
            // throws NotSupportedException for fixed-size ones such as arrays.
            if (list is List<T> concrete)
            {
                concrete.AddRange(items);
                return;
            }
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>The sequence itself, or an empty one when it is null.</summary>
        public static IEnumerable<T> GetEmptyIfNull<T>(this IEnumerable<T> items) => items ?? System.Linq.Enumerable.Empty<T>();

        /// <summary>
        /// A null dictionary or null key returns defaultValue instead of throwing; for example,
        /// {a:1} with key b and default 5 returns 5.
        /// </summary>
        public static TValue TryGetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue)) =>
            dictionary != null && key != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;
    }
}

using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Framework.Util
{
    public static class ListExtensions
    {
        /// <summary>
        /// The items' texts joined with ", " for log lines; null items give empty text, a null list "".
        /// </summary>
        public static string ItemsToString<T>(this IEnumerable<T> items)
        {
            return items == null ? string.Empty : string.Join(", ", items.Select(i => i == null ? string.Empty : i.ToString()));
        }
    }
}

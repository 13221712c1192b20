using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// History lines kept in display order: lines with the same order keep the order they were added in, and a line
    /// already held is not added twice.
    /// </summary>
    public class OrderedList : IEnumerable<KeyValuePair<int, string>>
    {
        private readonly List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();

        public int Count { get { return items.Count; } }

        /// <summary>The lines in display order.</summary>
        public IEnumerable<string> Values { get { return items.Select(item => item.Value); } }

        public void AddUnique(int displayOrder, string value)
        {
            if (items.Any(item => item.Value == value))
            {
                return;
            }
            int index = items.FindLastIndex(item => item.Key <= displayOrder) + 1;
            items.Insert(index, new KeyValuePair<int, string>(displayOrder, value));
        }

        public IEnumerator<KeyValuePair<int, string>> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

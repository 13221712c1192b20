/*
 * Compares two XPath values as booleans for sorting: each maps to true, false or a chosen default,
 * and the result is reversed for descending order.
 */
using System;
using System.Collections;
using System.Xml.XPath;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Sorts XPath values as booleans ("true"/"1" and "false"/"0", any case); a value that is neither counts
    /// as defaultValue.
    /// </summary>
    public class XmlBoolComparer : IComparer
    {
        private readonly XmlSortOrder sortOrder;
        private readonly bool defaultValue;

        public XmlBoolComparer(XmlSortOrder sortOrder, bool defaultValue)
        {
            this.sortOrder = sortOrder;
            this.defaultValue = defaultValue;
        }

        public int Compare(object x, object y)
        {
            // bool.CompareTo puts false before true, so ascending order lists false first.
            int result = ToBool(x).CompareTo(ToBool(y));
            return sortOrder == XmlSortOrder.Descending ? -result : result;
        }

        private bool ToBool(object value)
        {
            // Convert.ToString turns null into an empty string, and the text is trimmed. So " 1 "
            // is true, while null, empty or "yes" take defaultValue.
            string text = Convert.ToString(value)?.Trim();
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1") return true;
            if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0") return false;
            return defaultValue;
        }
    }
}

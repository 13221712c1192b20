using System;
using System.Globalization;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// The product's fixed, culture-independent date formats (as stored in SQL text and audit data).
    /// </summary>
    public static class DateTimeFormatterManager
    {
        /// <summary>The date and time to the millisecond: "yyyy-MM-dd HH:mm:ss.fff".</summary>
        public static string ToLongString(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}

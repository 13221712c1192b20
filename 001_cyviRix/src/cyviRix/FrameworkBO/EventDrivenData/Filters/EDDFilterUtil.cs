using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>Conversions the data-change filters share: filter values from JSON, dates and uid lists from text.</summary>
    public static class EDDFilterUtil
    {
        public static T ConvertFromJSON<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>The date in the text; DateTime.MinValue (no date) when the text holds none.</summary>
        public static DateTime ConvertDate(string value)
        {
            DateTime date;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        /// <summary>The date at the start of the text in the given format (a column value may carry a time after it).</summary>
        public static DateTime ConvertDate(string format, string value)
        {
            DateTime date;
            if (value != null && value.Length >= format.Length
                && DateTime.TryParseExact(value.Substring(0, format.Length), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return ConvertDate(value);
        }

        /// <summary>The uids in a separated list; parts that are no uid are skipped.</summary>
        public static List<Guid> TransformString(string uids, char separator)
        {
            Guid uid;
            return (uids ?? string.Empty).Split(separator)
                .Where(part => Guid.TryParse(part.Trim(), out uid))
                .Select(part => Guid.Parse(part.Trim()))
                .ToList();
        }
    }
}

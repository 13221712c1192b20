using System;
using System.Globalization;

namespace cyviRix.Framework.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>The time in this server's local time, in the given format (a UTC time is converted first).</summary>
        public static string FormatAsLocalTime(this DateTime value, string format)
        {
            return ToLocal(value).ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>Only the date part of the local time, in the given format.</summary>
        public static string FormatAsLocalTimeDateOnly(this DateTime value, string format)
        {
            return ToLocal(value).Date.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>The local date (M/d/yyyy) and time (h:mm tt) as two strings.</summary>
        public static (string Date, string Time) FormatAsLocalTimeDateAndTime(this DateTime value)
        {
            DateTime local = ToLocal(value);
            return (local.ToString("M/d/yyyy", CultureInfo.InvariantCulture), local.ToString("h:mm tt", CultureInfo.InvariantCulture));
        }

        private static DateTime ToLocal(DateTime value)
        {
            return value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
        }
    }
}

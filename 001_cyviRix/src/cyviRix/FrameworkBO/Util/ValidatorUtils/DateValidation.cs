using System;
using System.Globalization;

namespace cyviRix.FrameworkBO.Util.ValidatorUtils
{
    /// <summary>
    /// Checks on dates sent as text.
    /// </summary>
    public static class DateValidation
    {
        /// <summary>Whether the text is a date in exactly that format (for example "yyyy-MM-dd").</summary>
        public static bool IsDateStringFormatValid(string date, string format)
        {
            DateTime parsed;
            return !string.IsNullOrWhiteSpace(date) && DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed);
        }
    }
}

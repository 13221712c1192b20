using System;

namespace FrameworkBO.Util.ClincalDocument.Support
{
    /// <summary>
    /// CDA time stamps (TS): yyyyMMddHHmmss with the offset from UTC as +hhmm/-hhmm.
    /// </summary>
    public class DateTimeUtil
    {
        /// <summary>E.g. 2024-03-05 14:30:00 with offset -5 gives "20240305143000-0500".</summary>
        public string FormatDateWithTimezoneOffset(DateTime date, int timeZoneOffsetHours)
        {
            string sign = timeZoneOffsetHours < 0 ? "-" : "+";
            return date.ToString("yyyyMMddHHmmss") + sign + Math.Abs(timeZoneOffsetHours).ToString("00") + "00";
        }

        /// <summary>A date without time (yyyyMMdd), as birth times are given.</summary>
        public string FormatDate(DateTime date)
        {
            return date.ToString("yyyyMMdd");
        }
    }
}

using System;
using System.Text.RegularExpressions;
using Neo.Core;


namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    /// <summary>
    /// Extension methods that turn dates into the string layouts the portal expects; a MinValue
    /// date turns into null instead of a string.
    /// </summary>
    public static class DateHelper
    {
        #region DateTime Conversion functions

        public static string StandardDateFormat(this DateTime dt)
        {           
           // No culture is given, so the current culture's date separator is used; "yyyy-MM-dd"
           // with a culture that uses '/' would give 2024/03/05 instead of 2024-03-05.
           return dt.ToString("yyyy-MM-dd"); //as per Inteli Chart format: YYYY-MM-DD  
        }

        public static string StandardDateFormat(this DateTime? dt)
        {
            // A missing date yields null rather than an empty string, so callers can leave the
            // field out.
            if (!dt.HasValue)
                return null;
            
            return dt.Value.ToString("yyyy-MM-dd"); //as per InteliChart format: YYYY-MM-DD
        }

        public static string StandardDateFormat(this NeoDate nd)
        {
            return StandardDateFormat(nd.DateTime);
        }

        /// <summary>
        /// this function converts datetime to a standard string format as per Inteli Chart
        /// yyyy-MM-ddTHH:mm:ss
        /// returns null if datetime is MinValue
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string StandardFormat(this DateTime dt)
        {
            // The "s" sortable pattern with the invariant culture always gives
            // yyyy-MM-ddTHH:mm:ss, e.g. 2024-03-05T14:07:09, and never includes fractions of a
            // second.
            var v = dt.ToString("s", System.Globalization.CultureInfo.InvariantCulture);
            // DateTime.MinValue formats as "0001-01-01T00:00:00" and is treated as "no date", so
            // it becomes null.
            return v == "0001-01-01T00:00:00" ? null : v;
        }

        public static string StandardFormatNoMillis(this DateTime dt)
        {
            // Removes the sub-second ticks, e.g. 14:07:09.750 becomes 14:07:09.000, so that later
            // comparisons and the MinValue check see whole seconds.
            dt = dt.AddTicks(-(dt.Ticks % TimeSpan.TicksPerSecond));
            return StandardFormat(dt);
        }

        /// <summary>
        /// replaces with "HH:mm:ss" if time is "00:00:00" in datetime string returned  
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="replacementTime"></param>
        /// <returns></returns>
        public static string StandardFormatNoZeroTime(this DateTime dt, string replacementTime = null)
        {
            var result = StandardFormatNoMillis(dt);

            // A null from a MinValue date goes back unchanged and is never given the replacement
            // time.
            if (string.IsNullOrEmpty(result))
                return result;

            // An invalid or missing replacement falls back to a fixed time, so a midnight value is
            // always replaced by something.
            if(!ValidTimeString(replacementTime))
                replacementTime = "12:34:56";
                    
            // This replaces any "00:00:00" substring, so only an exact midnight time is affected;
            // 2024-03-05T00:00:00 with "08:30:00" becomes 2024-03-05T08:30:00.
            return result.Replace("00:00:00", replacementTime.Trim());
        }

        /// <summary>
        /// same as StandardFormat
        /// </summary>
        /// <returns>returns null if input is DateTime.MinValue</returns>
        public static string StandardFormatOrDefault(this DateTime dt)
        {
            return dt.StandardFormat();
        }

        public static string StandardFormat(this NeoDate nd)
        {
            var v = StandardFormat(nd.DateTime);
             // StandardFormat(DateTime) has already returned null for MinValue, so this check only
             // repeats that rule.
             return v == "0001-01-01T00:00:00" ? null : v;
        }

        /// <summary>
        /// compare DateTimes with StandardFormat, return the most recent as StandardFormat string 
        /// </summary>
        /// <param name="op1"></param>
        /// <param name="op2"></param>
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2)
        {
            // When the two values are equal either one is returned; the result is null only if
            // both are MinValue.
            return StandardFormat((op1 > op2) ? op1 : op2);
        }

        /// <summary>
        /// compare DateTimes with StandardFormat, return the most recent as StandardFormat string 
        /// </summary>
        /// <param name="op1"></param>
        /// <param name="op2"></param>
        /// <param name="op3"></param>
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2, DateTime op3)
        {
            var op12 = (op1 > op2) ? op1 : op2;
            return StandardFormat((op12 > op3) ? op12 : op3);
        }

        /// <summary>
        /// compare DateTimes with StandardFormat, return the most recent as StandardFormat string 
        /// </summary>
        /// <param name="op1"></param>
        /// <param name="op2"></param>
        /// <param name="op3"></param>
        /// <param name="op4"></param>
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2, DateTime op3, DateTime op4)
        {
            var op12 = (op1 > op2) ? op1 : op2;
            var op34 = (op3 > op4) ? op3 : op4;
            return StandardFormat((op12 > op34) ? op12 : op34);
        }

        /// <summary>
        /// compare DateTimes with StandardFormat, return the most recent as StandardFormat string 
        /// </summary>
        /// <param name="op1"></param>
        /// <param name="op2"></param>
        /// <param name="op3"></param>
        /// <param name="op4"></param>
        /// <param name="op5"></param>
        /// <param name="op6"></param>
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2, DateTime op3, DateTime op4, DateTime op5, DateTime op6)
        {
            // Pairwise maximums reduce six values to one in three rounds; the result is null only
            // if all six are MinValue.
            var op12 = (op1 > op2) ? op1 : op2;
            var op34 = (op3 > op4) ? op3 : op4;
            var op56 = (op5 > op6) ? op5 : op6;
            var op1234 = (op12 > op34) ? op12 : op34;
            return StandardFormat((op1234 > op56) ? op1234 : op56);
        }

        #endregion

        #region String Conversion functions


        /// <summary>
        /// "HH:mm:ss" validator
        /// </summary>
        /// <param name="timeStr"></param>
        /// <returns></returns>
        private static bool ValidTimeString(string timeStr)
        {
            if (string.IsNullOrEmpty(timeStr))
                return false;

            timeStr = timeStr.Trim();

            // The string must be exactly eight characters with colons at positions 2 and 5, as in
            // "08:30:00".
            if (timeStr.Length != "HH:mm:ss".Length || timeStr.IndexOf(':') != 2 || timeStr.LastIndexOf(':') != 5)
                return false;

            timeStr = timeStr.Replace(":", "");

            // With the colons removed, only digits may remain, so signs or spaces inside the value
            // are rejected before parsing.
            if (!new Regex(@"^\d+$").IsMatch(timeStr))
                return false;

            if (!int.TryParse(timeStr.Substring(0, 2), out int h) || (h > 23))
                return false;

            if (!int.TryParse(timeStr.Substring(2, 2), out int m) || (m > 59))
                return false;

            // Ranges are 0-23 hours and 0-59 minutes and seconds, so "24:00:00" and "12:60:00"
            // fail.
            return int.TryParse(timeStr.Substring(4, 2), out int s) && s <= 59;
        }

        #endregion
    }
}

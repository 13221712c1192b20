/*
 * Formats DateTime and NeoDate values as text. StandardDateFormat gives a date-only year-month-day
 * string, and StandardFormat gives the sortable "s" pattern under the invariant culture; the
 * NeoDate overloads delegate through its DateTime property. MostRecentToStandardFormat picks the
 * latest of two to six values by pairwise comparison and formats it with StandardFormat.
 */
using System;
using System.Globalization;

using Neo.Core;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    public static class DateHelper
    {
        public static string StandardDateFormat(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }
        public static string StandardDateFormat(this NeoDate nd)
        {
            return StandardDateFormat(nd.DateTime);
        }

        public static string StandardFormat(this DateTime dt)
        {
            return dt.ToString("s", CultureInfo.InvariantCulture);
        }
        public static string StandardFormat(this NeoDate nd)
        {
            return StandardFormat(nd.DateTime);
        }

        /// <summary>
        /// On a tie op2 is chosen, which makes no difference because only the formatted text is
        /// returned.
        /// </summary>
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2)
        {
            return StandardFormat(op1 > op2 ? op1 : op2);
        }
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2, DateTime op3)
        {
            var t = (op1 > op2 ? op1 : op2);
            return StandardFormat(t > op3 ? t : op3);
        }
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2, DateTime op3, DateTime op4)
        {
            var t1 = (op1 > op2 ? op1 : op2);
            var t2 = (op3 > op4 ? op3 : op4);
            var t3 = (t1 > t2 ? t1 : t2);
            return StandardFormat(t3);
        }
        /// <summary>
        /// Reduces pairs first and then the winners. If op5 is the latest, t3 holds it, t4 is the
        /// latest of op1 to op4, and t5 selects t3.
        /// </summary>
        public static string MostRecentToStandardFormat(DateTime op1, DateTime op2, DateTime op3, DateTime op4, DateTime op5, DateTime op6)
        {
            var t1 = (op1 > op2 ? op1 : op2);
            var t2 = (op3 > op4 ? op3 : op4);
            var t3 = (op5 > op6 ? op5 : op6);

            var t4 = (t1 > t2 ? t1 : t2);
            var t5 = (t4 > t3 ? t4 : t3);
            return StandardFormat(t5);
        }
    }
}

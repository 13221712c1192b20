using System;
using System.Globalization;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.Framework.Util
{
    /// <summary>Ages (to the death date or today) and dates counted back from today in a list time type's unit.</summary>
    public static class PrmDateTimeUtil
    {
        public enum AgeUnits { None, Hours, Days, Weeks, Months, Years }

        /// <summary>Whole years from birth to death (or today); 0 without a birth date.</summary>
        public static int GetAgeYears(NeoDate birthDate, NeoDate deathDate)
        {
            return GetAgeMonths(birthDate, deathDate) / 12;
        }

        /// <summary>Whole months from birth to death (or today); 0 without a birth date.</summary>
        public static int GetAgeMonths(NeoDate birthDate, NeoDate deathDate)
        {
            DateTime? birth = birthDate;
            return birth.HasValue ? WholeMonths(birth.Value, End(deathDate)) : 0;
        }

        public static TimeSpan GetAgeAsTimeSpan(NeoDate birthDate, NeoDate deathDate)
        {
            DateTime? birth = birthDate;
            return birth.HasValue ? End(deathDate) - birth.Value : TimeSpan.Zero;
        }

        /// <summary>
        /// The age in the unit that reads best: years from 2 years, months from 3 months, then weeks from 29 days,
        /// then days. Birth and death may be DateTime, NeoDate, text or null/DBNull.
        /// </summary>
        public static int GetAge(object birthDate, object deathDate, out AgeUnits ageUnits)
        {
            DateTime? birth = ToDate(birthDate);
            if (!birth.HasValue)
            {
                ageUnits = AgeUnits.None;
                return 0;
            }
            return GetAge(birth.Value, ToDate(deathDate) ?? DateTime.Now, out ageUnits);
        }

        /// <summary>The age at asOf as text, e.g. "45 Year Old" or "6 Week Old".</summary>
        public static string GetAge(NeoDate birthDate, DateTime asOf)
        {
            DateTime? birth = birthDate;
            if (!birth.HasValue)
            {
                return string.Empty;
            }
            AgeUnits units;
            int age = GetAge(birth.Value, asOf, out units);
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} Old", age, units.ToString().TrimEnd('s'));
        }

        /// <summary>
        /// The date value time units (the ListTimeType's Days, Weeks, Months or Years) before today; null when the
        /// value isn't a number or the time type is unknown.
        /// </summary>
        public static DateTime? GetDateFromToday(this string value, Guid timeTypeUid)
        {
            int count;
            if (string.IsNullOrWhiteSpace(value) || !int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
            {
                return null;
            }
            using (ObjectContext context = new ObjectContext())
            {
                ListTimeType timeType = context.GetObject<ListTimeType>(timeTypeUid);
                return timeType == null ? (DateTime?)null : Back(DateTime.Today, count, (ListTimeType.TimeType)timeType.TimeTypeValue);
            }
        }

        internal static DateTime? Back(DateTime from, int count, ListTimeType.TimeType unit)
        {
            switch (unit)
            {
                case ListTimeType.TimeType.Days: return from.AddDays(-count);
                case ListTimeType.TimeType.Weeks: return from.AddDays(-7 * count);
                case ListTimeType.TimeType.Months: return from.AddMonths(-count);
                case ListTimeType.TimeType.Years: return from.AddYears(-count);
                default: return null;
            }
        }

        private static int GetAge(DateTime birth, DateTime end, out AgeUnits ageUnits)
        {
            int months = WholeMonths(birth, end);
            if (months >= 24)
            {
                ageUnits = AgeUnits.Years;
                return months / 12;
            }
            if (months >= 3)
            {
                ageUnits = AgeUnits.Months;
                return months;
            }
            int days = (int)Math.Floor((end - birth).TotalDays);
            ageUnits = days >= 29 ? AgeUnits.Weeks : AgeUnits.Days;
            return days >= 29 ? days / 7 : days;
        }

        private static int WholeMonths(DateTime birth, DateTime end)
        {
            int months = (end.Year - birth.Year) * 12 + end.Month - birth.Month;
            if (end.Day < birth.Day)
            {
                months--;
            }
            return Math.Max(months, 0);
        }

        private static DateTime End(NeoDate deathDate)
        {
            DateTime? death = deathDate;
            return death ?? DateTime.Now;
        }

        private static DateTime? ToDate(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            if (value is NeoDate)
            {
                return (DateTime?)(NeoDate)value;
            }
            DateTime parsed;
            return DateTime.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), out parsed) ? parsed : (DateTime?)null;
        }
    }
}

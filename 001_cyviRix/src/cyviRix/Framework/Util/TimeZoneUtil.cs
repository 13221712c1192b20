using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Time zone lists and short names.
    /// </summary>
    public static class TimeZoneUtil
    {
        public static ReadOnlyCollection<TimeZoneInfo> GetSystemTimeZones()
        {
            return TimeZoneInfo.GetSystemTimeZones();
        }

        /// <summary>The zone's abbreviation at that time: the initials of its standard or daylight name (EST, EDT).</summary>
        public static string GetShortTimeZoneName(TimeZoneInfo timeZone, DateTime dateTime)
        {
            string name = timeZone.IsDaylightSavingTime(dateTime) ? timeZone.DaylightName : timeZone.StandardName;
            return new string(name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(w => char.IsLetter(w[0])).Select(w => char.ToUpperInvariant(w[0])).ToArray());
        }

        /// <summary>The short name of the calendar's zone, given by its id, at that time.</summary>
        public static string GetShortTimeZoneName(string timeZoneId, DateTime dateTime)
        {
            return GetShortTimeZoneName(TimeZoneInfo.FindSystemTimeZoneById(timeZoneId), dateTime);
        }
    }
}

using System;
using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The template look-ups of one calendar (<see cref="ListCalendar.CalendarUtilities"/>): the template day that applies on a
    /// date (a template head linked to the calendar for that date, its day for that day of the week), the opening hours it
    /// gives, and the calendar's display grid.
    /// </summary>
    public class CalendarUtilities
    {
        readonly ListCalendar calendar;

        public CalendarUtilities(ListCalendar calendar)
        {
            this.calendar = calendar;
        }

        /// <summary>The template day that applies on <paramref name="date"/>, null when none does.</summary>
        public ListCalendarTemplateDay GetCalendarTemplateDay(DateTime date)
        {
            var heads = new RelCalendarCalendarTemplateHeadFactory(calendar.Context).Find("CalendarUid = {0}", calendar.CalendarUid)
                .Where(r => (!r.StartDate.HasValue || r.StartDate.Value.Date <= date.Date) && (!r.EndDate.HasValue || r.EndDate.Value.Date >= date.Date));
            var days = new ListCalendarTemplateDayFactory(calendar.Context);
            return heads.Select(r => days.FindFirst("CalendarTemplateHeadUid = {0} and DayOfWeek = {1}", r.CalendarTemplateHeadUid, (int)date.DayOfWeek))
                .FirstOrDefault(d => d != null);
        }

        /// <summary>Whether the calendar has opening hours on the day of <paramref name="date"/>.</summary>
        public bool IsOpen(DateTime date)
        {
            var day = GetCalendarTemplateDay(date);
            return day != null && day.StartTime < day.EndTime;
        }

        /// <summary>The opening time on the day of <paramref name="date"/> (midnight when closed).</summary>
        public DateTime StartDateTime(DateTime date)
        {
            var day = GetCalendarTemplateDay(date);
            return date.Date.AddMinutes(day == null ? 0 : day.StartTime);
        }

        /// <summary>The closing time on the day of <paramref name="date"/> (midnight when closed).</summary>
        public DateTime EndDateTime(DateTime date)
        {
            var day = GetCalendarTemplateDay(date);
            return date.Date.AddMinutes(day == null ? 0 : day.EndTime);
        }

        /// <summary><paramref name="time"/> raised to the next mark of the calendar's display interval (minutes from midnight).</summary>
        public DateTime GetNextDisplayIntervalTime(DateTime time)
        {
            var interval = calendar.DisplayInterval;
            if (interval <= 0)
                return time;
            var minutes = Math.Ceiling((time - time.Date).TotalMinutes / interval) * interval;
            return time.Date.AddMinutes(minutes);
        }
    }
}

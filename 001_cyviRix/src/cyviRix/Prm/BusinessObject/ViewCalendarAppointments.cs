/*
 * Entity object for a calendar appointment: its start and end times and its calendar, reachable as
 * a uid or as a ListCalendar, with a factory for lookups.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewCalendarAppointments : EntityObject
    {
        public Guid CalendarUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime EndDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime StartDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Gets and sets the related ListCalendar through the "CalendarUid" key, the same name that
        /// the CalendarUid property carries.
        /// </summary>
        public ListCalendar Calendar { get { return GetRelatedObject<ListCalendar>("CalendarUid"); } set { SetRelatedObject("CalendarUid", value); } }
    }

    public class ViewCalendarAppointmentsFactory : ObjectFactory<ViewCalendarAppointments>
    {
        public ViewCalendarAppointmentsFactory(ObjectContext context) : base(context) { }
    }
}

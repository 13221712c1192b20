using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCalendarTemplateDaySlot : EntityObject
    {
        public Guid ListCalendarTemplateDaySlotUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAppointmentType AppointmentType { get { return GetRelatedObject<ListAppointmentType>("AppointmentTypeUid"); } set { SetRelatedObject("AppointmentTypeUid", value); } }
        public Guid AppointmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CalendarTemplateDayUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>Start of the slot, minutes after midnight (570 is 09:30).</summary>
        public int StartTime { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>Length of the slot in minutes.</summary>
        public int Duration { get { return GetValue<int>(); } set { SetValue(value); } }

        /// <summary>The slot's start on the day of <paramref name="day"/>.</summary>
        public DateTime StartDateTime(DateTime day) { return day.Date.AddMinutes(StartTime); }

        /// <summary>The slot's end on the day of <paramref name="day"/>.</summary>
        public DateTime EndDateTime(DateTime day) { return StartDateTime(day).AddMinutes(Duration); }
    }
}

using System;
using System.Collections;

namespace cyviRix.FrameworkBO.Schedule
{
    /// <summary>
    /// One period of free time on a calendar, optionally for one appointment type (Guid.Empty for plain free time).
    /// StartTime and EndTime are the period's minutes after midnight.
    /// </summary>
    public class AppointmentFreeTimeSlot
    {
        public AppointmentFreeTimeSlot(Guid calendarUid, DateTime startDateTime, DateTime endDateTime)
            : this(calendarUid, Guid.Empty, startDateTime, endDateTime)
        {
        }

        public AppointmentFreeTimeSlot(Guid calendarUid, Guid appointmentTypeUid, DateTime startDateTime, DateTime endDateTime)
        {
            CalendarUid = calendarUid;
            AppointmentTypeUid = appointmentTypeUid;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
        }

        public Guid CalendarUid { get; set; }
        public Guid AppointmentTypeUid { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }

        public short StartTime
        {
            get { return ToMinutes(StartDateTime); }
            set { StartDateTime = StartDateTime.Date.AddMinutes(value); }
        }

        public short EndTime
        {
            get { return ToMinutes(EndDateTime); }
            set { EndDateTime = StartDateTime.Date.AddMinutes(value); }
        }

        /// <summary>
        /// A slot of the same calendar, type and day running from startTime to endTime (minutes after midnight).
        /// </summary>
        public AppointmentFreeTimeSlot Spawn(short startTime, short endTime)
        {
            DateTime day = StartDateTime.Date;
            return new AppointmentFreeTimeSlot(CalendarUid, AppointmentTypeUid, day.AddMinutes(startTime), day.AddMinutes(endTime));
        }

        private static short ToMinutes(DateTime dateTime)
        {
            return Convert.ToInt16(dateTime.Subtract(dateTime.Date).TotalMinutes);
        }
    }

    /// <summary>
    /// Orders free time slots by start date and time.
    /// </summary>
    public class AppointmentFreeTimeSlotStartDateSort : IComparer
    {
        public int Compare(object x, object y)
        {
            return ((AppointmentFreeTimeSlot)x).StartDateTime.CompareTo(((AppointmentFreeTimeSlot)y).StartDateTime);
        }
    }
}

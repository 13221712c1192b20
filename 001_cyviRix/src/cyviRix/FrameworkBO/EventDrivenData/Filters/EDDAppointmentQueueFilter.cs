/*
 * Decides whether a changed Appointment row matches a client's appointment queue criteria. The
 * values class holds the criteria parsed from the filter JSON given to the base column filter.
 * Applies tests one change's columns against them, and NewValues gives a values object stamped
 * with the filter id.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.EventDrivenData;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>The appointment queue's criteria: calendars, appointment types, statuses, rooms and a start-time window.</summary>
    public class EDDAppointmentQueueFilterValues
    {
        public Guid FilterId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<Guid> Calendar { get; set; } = new List<Guid>();
        public List<Guid> AppointmentType { get; set; } = new List<Guid>();
        public List<Guid> AppointmentStatus { get; set; } = new List<Guid>();
        public List<Guid> Room { get; set; } = new List<Guid>();
    }

    /// <summary>Whether a changed Appointment row falls in a client's appointment queue.</summary>
    public class EDDAppointmentQueueFilter : EDDColumnFilter<EDDAppointmentQueueFilterValues>
    {
        public EDDAppointmentQueueFilter(string filterJSON) : base(filterJSON)
        {
        }

        protected override bool Applies(EDDChangeEventDetails eventDetails, EDDAppointmentQueueFilterValues values)
        {
            // DateTime.MinValue marks an unset bound, and the start time is read only when at
            // least one bound is set.
            if (values.StartDate != DateTime.MinValue || values.EndDate != DateTime.MinValue)
            {
                DateTime start = EDDFilterUtil.ConvertDate(Column(eventDetails, "StartDateTime"));
                // Bounds compare by calendar day and include both ends. With StartDate day 5 at
                // 14:00 and EndDate day 7, a start at 23:00 on day 7 passes and one at 08:00 on
                // day 4 fails. A start that converts to MinValue fails whenever any bound is set.
                if (start == DateTime.MinValue
                    || (values.StartDate != DateTime.MinValue && start.Date < values.StartDate.Date)
                    || (values.EndDate != DateTime.MinValue && start.Date > values.EndDate.Date))
                {
                    return false;
                }
            }
            // All four uid columns must pass their lists. The date window is checked first, so a
            // rejected start skips these lookups.
            return InList(eventDetails, "CalendarUid", values.Calendar)
                && InList(eventDetails, "AppointmentTypeUid", values.AppointmentType)
                && InList(eventDetails, "AppointmentStatusUid", values.AppointmentStatus)
                && InList(eventDetails, "RoomUid", values.Room);
        }

        protected override EDDAppointmentQueueFilterValues NewValues(Guid filterId)
        {
            return new EDDAppointmentQueueFilterValues { FilterId = filterId };
        }
    }
}

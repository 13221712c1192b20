using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Schedule
{
    /// <summary>
    /// Interface for the calendar lookup service
    /// </summary>
    public interface ICalendarLookup
    {
        /// <summary>
        /// Calendar determination order (first valid item found included in results):
        /// 1. User's only associated calendar
        /// 2. User's preferred default calendar, if set
        /// 3. Selected calendar in figleaf calendar/schedule
        /// 4. The oldest / first created associated calendar of the user
        /// </summary>
        /// <param name="selectedCalendarIds">Selected calendars, usually in figleaf calendar or schedule </param>
        Guid DetermineCalendarForNewAppointment(ObjectContext objectContext, Guid userId, IList<Guid> selectedCalendarIds);

        /// <summary>
        /// Gives the calendars linked to a user, the same set step 1 above relies on.
        /// </summary>
        List<Guid> GetCalendarsAssociatedWithUser(ObjectContext objectContext, Guid userId);
    }
}

/*
 * Turns lists of appointment types into UID strings or one diagnostic line, and loads the
 * appointment types for a calendar with a SQL query. That query follows the calendar's templates
 * down to their slots and keeps only types that are active and that patients may request.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Collections.Generic;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

using cyviRix.FrameworkBO.Interfaces;

using System.Text;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class AppointmentTypeService : IAppointmentTypeService
	{
		/// <summary>
		/// Convert a List of AppointmentTypeDto to an array of string
		/// </summary>
		public string[] GetAppointmentTypeUids(List<AppointmentTypeDto> types)
		{
			// A null or empty list gives an empty array rather than null, so callers can iterate
			// the result without checking it.
			if (types == null || types.Count == 0)
			{
				return Array.Empty<string>();
			}

			// The array is sized to the list and filled by index, so the UIDs keep the list's
			// order.
			string[] appointmentTypes = new string[types.Count];
			for (int i = 0; i < types.Count; i++)
			{
				appointmentTypes[i] = types[i].AppointmentTypeUid.ToString();
			}

			return appointmentTypes;
		}

		/// <summary>
		/// Format a diagnostic string for a List of AppointmentTypeDto
		/// </summary>
		public string GetDiagnosticString(List<AppointmentTypeDto> types)
		{
			if (types == null || types.Count == 0)
			{
				return string.Empty;
			}

			StringBuilder sb = new ();
			foreach (AppointmentTypeDto type in types)
			{
				sb.Append(" Name(" + type.Name + ") ID("  + type.ExternalID + ")");
			}

			// For example, types A with ID 1 and B with ID 2 give "AppointmentTypes[ Name(A) ID(1)
			// Name(B) ID(2) ]", because each entry starts with a space.
			return string.Format("AppointmentTypes[{0} ]", sb);
		}

		/// <summary>
		/// Run a query to get the List of AppointmentTypeDto for a Healthcare Site using the CalendarUid
		/// </summary>
		public List<AppointmentTypeDto> GetAppointmentTypesForCalendar(Guid CalendarUid, IAppServerDbContext dbContext)
		{
			// The query joins calendar, template head, template day, slot and type; distinct
			// collapses a type that appears in many slots into one row.
			string sql =
@"select distinct lat.Name, lat.AppointmentTypeUid, lat.ExternalID, lat.AllowPatientRequest, lat.Inactive
  from listCalendar lc
    join RelCalendarCalendarTemplateHead rccth on rccth.CalendarUid = lc.CalendarUid
    join ListCalendarTemplateDay lctd on rccth.CalendarTemplateHeadUid = lctd.CalendarTemplateHeadUid
    join ListCalendarTemplateDaySlot lctds on lctd.CalendarTemplateDayUid = lctds.CalendarTemplateDayUid
    join ListAppointmentType lat on lat.AppointmentTypeUid = lctds.AppointmentTypeUid
  where lc.CalendarUid = @CalendarUid
    AND lat.AllowPatientRequest = 1
    AND lat.Inactive = 0";

			(string contextName, string tableName) = SqlHelper.GetNames(dbContext.DBContext);
			// The calendar UID is passed as the value of the @CalendarUid parameter instead of
			// being written into the SQL text.
			return SqlHelper.SelectSingleResultSet<AppointmentTypeDto>(sql, "@CalendarUid", CalendarUid, (contextName, tableName));
		}
	}
}

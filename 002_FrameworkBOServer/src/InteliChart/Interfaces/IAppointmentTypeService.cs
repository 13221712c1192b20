/*
 * Works on appointment type lists. It returns their Uids as a string array, formats a diagnostic
 * string, and loads the types for one calendar through a supplied database context.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
	public interface IAppointmentTypeService
	{
		string[] GetAppointmentTypeUids(List<AppointmentTypeDto> types);
		string GetDiagnosticString(List<AppointmentTypeDto> types);
        List<AppointmentTypeDto> GetAppointmentTypesForCalendar(Guid CalendarUid, IAppServerDbContext dbContext); 
	}
}

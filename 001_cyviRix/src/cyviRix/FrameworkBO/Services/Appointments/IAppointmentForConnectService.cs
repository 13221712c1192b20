/*
 * Moves appointments out to a remote appointment service and brings back status. The intended flow
 * is to fetch upcoming appointments not yet sent, create the connect records for them, and later
 * apply each returned ConnectAppointmentStatus to the local appointment. Every step takes a
 * caller-supplied ILog so that its output goes to the caller's log.
 */
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Appointments {
	public interface IAppointmentForConnectService {
		IEnumerable<AppointmentForConnect> GetUpcommingAppointmentsNotYetSentToConnectService(ILog log);
		void CreateAppointmentConnectRecords(IEnumerable<AppointmentForConnect> appointmentList, ILog log);
		void SetLocalAppointmentStatusIfNeeded(Guid appointmentUid, ConnectAppointmentStatus status, ILog log);
		/// <summary>
		/// setAppointmentNote has the same signature as SetAppointmentNote(Appointment, bool
		/// canceled, bool confirmed), so callers can pass that method itself or a replacement for
		/// it.
		/// </summary>
		void SetLocalAppointmentStatusIfNeeded(Guid appointmentUid, ConnectAppointmentStatus status, Action<Appointment, bool, bool> setAppointmentNote, ILog log);
		void SetAppointmentNote(Appointment appointment, bool canceled, bool confirmed);
		/// <summary>
		/// Returns true when the appointment must not receive a late status update, so callers
		/// check it before changing status.
		/// </summary>
		bool LateUpdateIsNotAllowed(ObjectContext oc, Appointment appt);
	}
}

/*
 * Asynchronous client for a remote appointment service: activation, sending appointments and their
 * reference data, purging, and reading statuses back. ReadLicense is the only synchronous call.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.FrameworkBO.Services.License.Models;

namespace cyviRix.FrameworkBO.Services.Connect.Interfaces {
	public interface IConnectService 
	{ 
		Task<bool> Activate();

		Task<bool> Deactivate();

		/// <summary>
		/// Returns a string result for one appointment, while the batch SendAppointments reports
		/// only overall success as a bool.
		/// </summary>
		Task<string> SendAppointment(AppointmentForConnect appointment);

		Task<bool> SendAppointments(IEnumerable<AppointmentForConnect> appointmentList, ILog log);

		Task<string> PurgeAppointment(string appointmentId);

		Task<bool> SendAppointmentTypes();

		Task<bool> SendLocations();

		Task<bool> SendProviders();

		Task<ConnectAppointmentStatus> GetAppointmentStatus(string appointmentId);

		/// <summary>
		/// Keys each status by appointment Guid, covering only the changes since the previous
		/// check, so repeated calls return deltas.
		/// </summary>
		Task<Dictionary<Guid, ConnectAppointmentStatus>> GetAppointmentStatusSinceLastCheck();
		Task<ConnectProviderConfiguration> GetConnectProviderConfiguration();
		LicenseQueryResponse ReadLicense();
	}
}

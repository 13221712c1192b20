/*
 * Declares a provider contract that mixes async and sync members: connection and activation state
 * checks, activate and deactivate, sending single or batched appointments, purging by id, pushing
 * appointment types, locations and providers, and reading appointment status singly or as a
 * Guid-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using log4net;
using cyviRix.FrameworkBO.Services.Connect.Models;

namespace FrameworkBO.Server.Connect.Interfaces
{
	public interface IConnectProviderService
	{
		Task<bool> IsConnected();

		bool GetIsJobActivated();

		Task<bool> Activate();

		Task<bool> Deactivate();

		bool GetIsActivated();

		Task<string> SendAppointment(AppointmentForConnect appointment);

		/// <summary>
		/// Among the send calls, only the batch send takes a log4net ILog.
		/// </summary>
		Task<bool> SendAppointments(IEnumerable<AppointmentForConnect> appointmentList, ILog log);

		Task<string> PurgeAppointment(string appointmentId);

		Task<bool> SendAppointmentTypes();

		Task<bool> SendLocations();

		Task<bool> SendProviders();

		Task<ConnectAppointmentStatus> GetAppointmentStatus(string appointmentId);

		Task<Dictionary<Guid, ConnectAppointmentStatus>> GetAppointmentStatusSinceLastCheck();
	}
}

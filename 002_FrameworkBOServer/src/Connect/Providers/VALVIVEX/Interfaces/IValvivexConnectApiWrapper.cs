/*
 * Declares the Valvivex Connect operations in three groups: authentication (token and logout),
 * uploading appointment type, location and provider tables, and appointment events. Seven of the
 * calls return a bool flag. The bulk post returns a CgmConnectResponse and delete returns a
 * string. Status can be read for one record id or as a Guid-keyed dictionary for the
 * since-last-check query.
 */
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Models;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities;
using cyviRix.FrameworkBO.Services.Connect.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces
{
    public interface IValvivexConnectApiWrapper
    {
        /// <summary>
        /// InitializeApiSettings is the only synchronous member; every other call returns a Task.
        /// </summary>
        void InitializeApiSettings();
        Task<bool> IsConnected();

        // authentication API
        Task<string> GetAuthToken();
        Task<bool> GetLogout(string token);

        // table API
        Task<bool> PostAppointmentTypes(CgmAppointmentTypeTableItem[] appointmentTypes);
        Task<bool> PostLocations(CgmLocationTableItem[] locations);
        Task<bool> PostProviders(CgmProviderTableItem[] providers);

        // events API
        Task<bool> PostAppointment(CgmAppointmentRecord appointment);
        Task<CgmConnectResponse> PostAppointmentBulk(CgmAppointmentRecord[] appointmentRecords);
        Task<string> DeleteAppointment(string recordId);
        Task<ConnectAppointmentStatus> GetAppointmentStatus(string recordId);
        Task<Dictionary<Guid, ConnectAppointmentStatus>> GetAppointmentStatusSinceLastCheck();
    }
}

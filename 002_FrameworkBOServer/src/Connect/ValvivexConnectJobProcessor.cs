/*
 * Runs three background job steps for the Connect integration; each logs start and end and turns
 * any exception into a false result. The upcoming-appointments step pushes appointments not yet
 * sent through the connect service and then records them locally. The status step pulls changes
 * since the last check and applies them to local appointments one at a time. The initial-sync step
 * activates the connection once per process and remembers success in a static flag shared by all
 * instances.
 */
using FrameworkBO.Server.Connect.Interfaces;
using cyviRix.FrameworkBO.Services.Appointments;
using cyviRix.FrameworkBO.Services.Connect.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.Services.Connect.Models;

namespace FrameworkBO.Server.Connect
{
    public class ValvivexConnectJobProcessor : IValvivexConnectJobProcessor
    {
        private readonly IConnectService _connectService;
        private readonly IAppointmentForConnectService _appointmentService;

        /// <summary>
        /// Static, so one successful activation is shared by every instance in the process. Null
        /// means never tried and false means not activated; this class only ever sets it to true.
        /// </summary>
        private static bool? _valvivexConnectActivated = null;

        public ValvivexConnectJobProcessor(IConnectService connectService, IAppointmentForConnectService appointmentService)
        {
            _connectService = connectService;
            _appointmentService = appointmentService;
        }

        public async Task<bool> ProcessUpcommingAppointmentsAsync(ILog log)
        {
            log.Debug($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessUpcommingAppointmentsAsync)} - Start");
            try
            {
                IEnumerable<AppointmentForConnect> appointmentList = _appointmentService.GetUpcommingAppointmentsNotYetSentToConnectService(log);

                // An empty list counts as success, so an idle run is not reported as a failure.
                if (!appointmentList.Any())
                {
                    log.Info($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessUpcommingAppointmentsAsync)} - No processing required");
                    return true; // no issue if there are none to process
                }

                bool result = await _connectService.SendAppointments(appointmentList, log);

                // Records are created only when SendAppointments succeeds, so a reported send
                // failure is retried for these appointments on the next run.
                if (result)
                {
                    _appointmentService.CreateAppointmentConnectRecords(appointmentList, log);
                }

                return result;
            }
            catch (Exception exception)
            {
                log.Error($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessUpcommingAppointmentsAsync)} - Exception", exception);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return and the exception path.
                log.Debug($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessUpcommingAppointmentsAsync)} - End");
            }
        }

        public async Task<bool> ProcessStatusUpdatesAsync(ILog log)
        {
            log.Debug($"VALVIVEXConnectJobProcessor - {nameof(ProcessStatusUpdatesAsync)} - Start");
            try
            {
                // Statuses are keyed by appointment Guid; the connect service decides what counts
                // as since the last check.
                Dictionary<Guid, ConnectAppointmentStatus> appointments = await _connectService.GetAppointmentStatusSinceLastCheck();
                if (!appointments.Any())
                {
                    log.Info($"VALVIVEXConnectJobProcessor - {nameof(ProcessStatusUpdatesAsync)} - None to process");
                    return true;
                }

                // Entries are applied one at a time. An exception on one entry leaves the loop,
                // skips the remaining entries and makes the method return false.
                foreach (KeyValuePair<Guid, ConnectAppointmentStatus> kvp in appointments)
                {
                    log.Info($"----- VALVIVEXConnectJobProcessor - {nameof(ProcessStatusUpdatesAsync)} - Start Appointment: {kvp.Key} -----");

                    _appointmentService.SetLocalAppointmentStatusIfNeeded(kvp.Key, kvp.Value, log);

                    log.Info($"----- VALVIVEXConnectJobProcessor - {nameof(ProcessStatusUpdatesAsync)} - End Appointment: {kvp.Key} -----");
                }

                log.Info($"VALVIVEXConnectJobProcessor - {nameof(ProcessStatusUpdatesAsync)} - Processed: {appointments.Count()}");

                return true;
            }
            catch (Exception exception)
            {
                log.Error("VALVIVEXConnectJobProcessor - Exception", exception);
                return false;
            }
            finally
            {
                log.Debug($"VALVIVEXConnectJobProcessor - {nameof(ProcessStatusUpdatesAsync)} - End");
            }
        }

        public async Task<bool> ProcessInitialSyncAsync(ILog log)
        {
            log.Debug($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessInitialSyncAsync)} - Start");
            try
            {
                // Same as comparing with true: both null and false go on to attempt activation.
                if (_valvivexConnectActivated != null && _valvivexConnectActivated == true)
                {
                    log.Info($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessInitialSyncAsync)} - Already Activated - No Action");
                    return true;
                }

                if (await _connectService.Activate())
                {
                    log.Info($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessInitialSyncAsync)} - Activated");
                    // Only success sets the flag, so a failed or throwing activation is retried on
                    // the next run.
                    _valvivexConnectActivated = true;
                    return true;
                }

                log.Warn($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessInitialSyncAsync)} - Unable to activate");
                return false;
            }
            catch (Exception exception)
            {
                log.Error($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessInitialSyncAsync)} - Exception", exception);
                return false;
            }
            finally
            {
                log.Debug($"{nameof(ValvivexConnectJobProcessor)} - {nameof(ProcessInitialSyncAsync)} - End");
            }
        }
    }
}

/*
 * Applies the connect feature's business rules on top of the API wrapper. It turns local
 * appointments, appointment types, service sites and providers into the remote models through the
 * mapping utilities and sends them. It also stores the activation state as a product parameter.
 * Activation pushes appointment types, then locations, then providers, and stops at the first
 * failure. Only after all three succeed does it enable the local confirmed status and set the
 * parameter to true. Bulk sending filters and maps appointments, logs the payload, posts them in
 * one request, and logs the per-record failures that the service reports.
 */
using FrameworkBO.Server.Connect.Interfaces;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Models;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities;
using FrameworkBO.Server.Jobs;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.FrameworkBO.Services.Connect.Providers.CGM;
using cyviRix.Prm.BusinessObject;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX
{
    public class CgmConnectService : IConnectProviderService
    {
        private readonly IValvivexConnectApiWrapper _apiWrapper;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IJobService _jobService;
        private readonly IDependenciesForConnectService _dependenciesForConnectService;
        private readonly IValvivexConnectMappingUtilities _mappingUtilities;

        public CgmConnectService(IValvivexConnectApiWrapper apiWrapper, IProductParameterRepository productParameterRepository, IValvivexConnectMappingUtilities mappingUtilities, IJobService jobService, IDependenciesForConnectService dependenciesForConnectService)
        {
            _apiWrapper = apiWrapper;
            _productParameterRepository = productParameterRepository;
            _mappingUtilities = mappingUtilities;
            _jobService = jobService;
            _dependenciesForConnectService = dependenciesForConnectService;
        }

        /// <summary>
        /// Reads the job record by its fixed identifier. A missing job record would make the
        /// IsActive read throw.
        /// </summary>
        public bool GetIsJobActivated()
        {
            var cgmJob = _jobService.Read(SystemGuid.CgmConnectJobUid);
            return cgmJob.IsActive;
        }

        public async Task<bool> IsConnected()
        {
            return await _apiWrapper.IsConnected();
        }

        /// <summary>
        /// Returns the bool from the post as text ("True" or "False"), or a fixed message when
        /// mapping gives null.
        /// </summary>
        public async Task<string> SendAppointment(AppointmentForConnect appointment)
        {
            var mappedAppointment = _mappingUtilities.MapAppointment(appointment);
            if (mappedAppointment == null)
            {
                return "Appointment Not Found - May Need To Save";
            }
            return (await _apiWrapper.PostAppointment(mappedAppointment)).ToString();
        }

        /// <summary>
        /// Exceptions never leave this method. They are logged with the appointment id being
        /// tracked, and the method returns false. That id is the last appointment the loop reached,
        /// so a failure after the loop reports the final appointment, not a failing one.
        /// </summary>
        public async Task<bool> SendAppointments(IEnumerable<AppointmentForConnect> appointmentList, ILog log)
        {
            log.Debug("CgmConnectService - SendAppointments - Start");
            Guid currentAppointmentUidForErrorTracking = Guid.Empty;

            try
            {
                var cgmAppointments = new List<CgmAppointmentRecord>();

                foreach (var appt in appointmentList)
                {
                    currentAppointmentUidForErrorTracking = appt.Id;
                    // Opted-out appointments and appointments without recipients are logged as
                    // errors and left out of the batch. They do not stop the send.
                    if (CgmConnectSettingsUtility.IsOptedOut(appt) || !CgmConnectSettingsUtility.HasRecipients(appt))
                    {
                        log.Error($"CgmConnectService - Appointment: {appt.Id} - IsOptedOut:{CgmConnectSettingsUtility.IsOptedOut(appt)} HasRecipients:{CgmConnectSettingsUtility.HasRecipients(appt)} ");
                        continue;
                    }

                    var cgmAppt = _mappingUtilities.MapAppointment(appt);
                    if (cgmAppt != null)
                    {
                        cgmAppointments.Add(cgmAppt);
                        log.Debug($"Add To Send Queue: Appointment: {appt.Id} - {appt.StartDateTime}");
                    }
                    else
                    {
                        log.Error($"Failure in SendAppointments - AppointmentUid: {appt.Id}");
                    }
                }

                LogBulkSend(cgmAppointments.ToArray(), log);

                // The bulk post runs even when every appointment was filtered out, so an empty
                // array is sent.
                var result = await _apiWrapper.PostAppointmentBulk(cgmAppointments.ToArray());

                log.Info($"CgmConnectService - SendAppointments - Sent: {cgmAppointments.Count()}");

                if (!string.IsNullOrEmpty(result.FailureMessage))
                {
                    log.Error($"CgmConnectService - SendAppointments - Sent: {cgmAppointments.Count()} Failure Message: {result.FailureMessage}");
                }

                // Runs inside the try block, so an exception while reading the per-record results
                // makes this method return false even if the post reported success.
                logApptResponse(result, log);

                return result.Success;
            }
            catch (Exception ex)
            {
                log.Error($"CgmConnectService - SendAppointments - Exception - Appointment: {currentAppointmentUidForErrorTracking}", ex);
                return false;
            }
            finally
            {
                log.Debug("CgmConnect Service - SendAppointments - End");
            }
        }

        /// <summary>
        /// Serializes the whole batch to JSON at Debug level, including patient contact details,
        /// before it is posted.
        /// </summary>
        public static void LogBulkSend(CgmAppointmentRecord[] appointmentRecords, ILog log)
        {
            var stringresult = JsonConvert.SerializeObject(appointmentRecords);
            log.Debug($"PostAppointmentBulk Payload: {stringresult}");
        }

        public async Task<string> PurgeAppointment(string appointmentId)
        {
            return await _apiWrapper.DeleteAppointment(appointmentId);
        }

        /// <summary>
        /// Gives false when the parameter is missing or has no boolean value. The &amp;&amp; is
        /// evaluated before ?:, so the null check protects the BoolValue read.
        /// </summary>
        public bool GetIsActivated()
        {
            var parameter = _productParameterRepository.Read(SystemGuid.ProductParmeterCgmConnectActivated);
            return parameter != null && parameter.BoolValue.HasValue ? parameter.BoolValue.Value : false;
        }

        public async Task<bool> Activate()
        {
            // first send all meta data
            var success = await SendAppointmentTypes();
            if (!success)
            {
                return false;
            }
            success = await SendLocations();
            if (!success)
            {
                return false;
            }
            success = await SendProviders();
            if (!success)
            {
                return false;
            }

            // Reached only after all three metadata posts have succeeded.
            _dependenciesForConnectService.SetLocalConfirmedStatusToEnabled();

            // Creates the parameter with a false default before setting it. Deactivate follows the
            // same steps, so the setting is expected to exist before the set call.
            _productParameterRepository.Create(SystemGuid.ProductParmeterCgmConnectActivated, "CGM Connect Activated", false);
            _productParameterRepository.SetBooleanValue(SystemGuid.ProductParmeterCgmConnectActivated, true);
            return success;
        }

        /// <summary>
        /// Only flips the stored parameter to false. It does not contact the remote API and always
        /// returns true.
        /// </summary>
        public async Task<bool> Deactivate()
        {
            _productParameterRepository.Create(SystemGuid.ProductParmeterCgmConnectActivated, "CGM Connect Activated", false);
            _productParameterRepository.SetBooleanValue(SystemGuid.ProductParmeterCgmConnectActivated, false);
            return true;
        }

        public async Task<bool> SendAppointmentTypes()
        {
            var appointmentTypes = _dependenciesForConnectService.ReadAllAppointmentTypes()
            .Select(at =>
            {
                return _mappingUtilities.MapAppointmentType(at);
            });
            return await _apiWrapper.PostAppointmentTypes(appointmentTypes.ToArray());
        }

        /// <summary>
        /// MapServiceSite gives null for a site with no address. That null stays in the array and
        /// is posted as a null entry.
        /// </summary>
        public async Task<bool> SendLocations()
        {
            var locations = _dependenciesForConnectService.ReadAllServiceSites()
                .Select(ss =>
                {
                    var mappedSs = _mappingUtilities.MapServiceSite(ss);
                    return mappedSs;
                });
            return await _apiWrapper.PostLocations(locations.ToArray());
        }

        public async Task<bool> SendProviders()
        {
            var providers = _dependenciesForConnectService.ReadInternalProviders()
            .Select(pr =>
            {
                var mappedProvider = _mappingUtilities.MapProvider(pr);
                return mappedProvider;
            });
            return await _apiWrapper.PostProviders(providers.ToArray());
        }

        public async Task<ConnectAppointmentStatus> GetAppointmentStatus(string appointmentId)
        {
            var result = await _apiWrapper.GetAppointmentStatus(appointmentId);
            return result;
        }

        public async Task<Dictionary<Guid, ConnectAppointmentStatus>> GetAppointmentStatusSinceLastCheck()
        {
            return await _apiWrapper.GetAppointmentStatusSinceLastCheck();
        }

        /// <summary>
        /// Reads the body synchronously with .Result and expects it to be a JSON list of per-record
        /// results. A null HttpResponseMessage, or a body that is not such a list, throws to the
        /// caller.
        /// </summary>
        private void logApptResponse(CgmConnectResponse result, ILog log)
        {
            if (result.HttpResponseMessage.Content == null)
            {
                log.Error("No content contained in the response from CGM Connection");
                return;
            }
            string response = result.HttpResponseMessage.Content.ReadAsStringAsync().Result;

            int failedApptCount = 0;
            log.Debug(response.ToString());
            var serializedResult = JsonConvert.DeserializeObject<List<CgmAppointmentRecordResponse>>(response);

            foreach (var record in serializedResult)
            {
                string cleanedUpString = "";
                // A failed record with a blank FailReason is not logged or counted. Line breaks
                // are removed so each failure fits on one log line.
                if (!record.Success && !string.IsNullOrWhiteSpace(record.FailReason))
                {
                    cleanedUpString = record.FailReason.Replace("\r\n", "");
                    failedApptCount++;
                    log.Error($"AppointmentUid: {record.RecordId} - Success Response: {record.Success} - Fail Reason: {cleanedUpString}");
                }
            }

            if (failedApptCount > 0)
            {
                log.Error($"CgmConnectService - Total failed appt(s): {failedApptCount}");
            }
        }
    }
}

/*
 * Forwards connect operations to the injected provider service and adds one combined status
 * snapshot gated by the license. GetConnectProviderConfiguration reads the license through
 * ReadLicense, which caches the first response for the life of this instance. It then asks the
 * provider about activation and connection in order, each only when the step before holds. Every
 * other method awaits the matching provider call and returns its result unchanged.
 */
using System;
using FrameworkBO.Server.Connect.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using log4net;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Connect
{
    public class ConnectService : IConnectService
    {
        private readonly IConnectProviderService _connectProviderService;
        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;

        /// <summary>
        /// Once set, this is never cleared or refreshed, so a license change is only seen by a new
        /// ConnectService instance.
        /// </summary>
        private LicenseQueryResponse _licenseQueryResponseCache = null;

        public ConnectService(IConnectProviderService connectProviderService, IRegistrationCustomerLicenseService registrationCustomerLicenseService)
        {
            _connectProviderService = connectProviderService;
            _registrationCustomerLicenseService = registrationCustomerLicenseService;
        }

        public async Task<bool> Activate()
        {
            return await _connectProviderService.Activate();
        }

        public async Task<bool> Deactivate()
        {
            return await _connectProviderService.Deactivate();
        }

        public async Task<ConnectProviderConfiguration> GetConnectProviderConfiguration()
        {
            LicenseQueryResponse licenseQueryResponse = ReadLicense();

            bool isLicensed = licenseQueryResponse.IsLicensed;
            bool isDeveloperLicense = licenseQueryResponse.IsDeveloperLicense;
            // Short-circuits: when unlicensed, the provider is not asked, and IsActivated is false
            // even if the provider would report activation.
            bool isActivated = isLicensed && _connectProviderService.GetIsActivated();
            // The connection check is awaited only when activated. For example, licensed but not
            // activated gives isConnected false without calling IsConnected.
            bool isConnected = isActivated && await _connectProviderService.IsConnected();
            // Read independently of the license, so IsJobActivated can be true while IsLicensed is
            // false.
            bool isJobActivated = _connectProviderService.GetIsJobActivated();

            return new ConnectProviderConfiguration
            {
                IsLicensed = isLicensed,
                IsDeveloperLicense = isDeveloperLicense,
                IsActivated = isActivated,
                IsConnected = isConnected,
                IsJobActivated = isJobActivated
            };
        }

        /// <summary>
        /// Returns the cached response when present; otherwise reads the license with a fixed code
        /// and stores the result. A null result leaves the cache empty, so the next call reads
        /// again.
        /// </summary>
        public LicenseQueryResponse ReadLicense()
        {
            if (_licenseQueryResponseCache != null)
            {
                return _licenseQueryResponseCache;
            }

            _licenseQueryResponseCache = _registrationCustomerLicenseService.ReadLicense("640000");
            return _licenseQueryResponseCache;
        }

        public async Task<string> SendAppointment(AppointmentForConnect appointment)
        {
            return await _connectProviderService.SendAppointment(appointment);
        }

        public async Task<bool> SendAppointments(IEnumerable<AppointmentForConnect> appointmentList, ILog log)
        {
            return await _connectProviderService.SendAppointments(appointmentList, log);
        }

        public async Task<string> PurgeAppointment(string appointmentId)
        {
            return await _connectProviderService.PurgeAppointment(appointmentId);
        }

        public async Task<bool> SendAppointmentTypes()
        {
            return await _connectProviderService.SendAppointmentTypes();
        }

        public async Task<bool> SendLocations()
        {
            return await _connectProviderService.SendLocations();
        }

        public async Task<bool> SendProviders()
        {
            return await _connectProviderService.SendProviders();
        }

        public async Task<ConnectAppointmentStatus> GetAppointmentStatus(string appointmentId)
        {
            return await _connectProviderService.GetAppointmentStatus(appointmentId);
        }

        public async Task<Dictionary<Guid, ConnectAppointmentStatus>> GetAppointmentStatusSinceLastCheck()
        {
            return await _connectProviderService.GetAppointmentStatusSinceLastCheck();
        }
    }
}

/*
 * Serves SendGrid settings from two lazily loaded sources. One is the transmission configuration
 * row read by SystemGuid.TransmissionConfigurationSendGridUid. The other is the EMAILNOTIFICATION
 * license asset, whose license key serves as the API key. Each source is cached on first use and
 * read again only while its cached value is still null. GetIsSetup reports whether the client id,
 * user name and password are all present.
 */
using System.Collections.Generic;
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public class SendGridConfigurationService : ISendGridConfigurationService
    {
        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        private readonly ITransmissionConfigurationRepository _transmissionConfigurationRepository;

        /// <summary>
        /// Null means the license has not been read yet; an empty string means it was read and no
        /// license asset exists.
        /// </summary>
        private string _cacheApiKey;
        private bool? _isDeveloperLicence;
        private TransmissionConfigurationDto _transmissionConfiguration;

        public SendGridConfigurationService(
            ITransmissionConfigurationRepository transmissionConfigurationRepository,
            IRegistrationCustomerLicenseService registrationCustomerLicenseService
        )
        {
            _registrationCustomerLicenseService = registrationCustomerLicenseService;
            _transmissionConfigurationRepository = transmissionConfigurationRepository;
        }

        /// <summary>
        /// Assumes the configuration row exists; unlike GetIsSetup, these configuration getters do
        /// not check the cached row for null.
        /// </summary>
        public string DralanoVaultSyncUrl
        {
            get
            {
                ReadAndSetConfigurationIfNeeded();
                return _transmissionConfiguration.DralanoVaultSyncUrl;
            }
        }

        public string NorsaviaClientId
        {
            get
            {
                ReadAndSetConfigurationIfNeeded();
                return _transmissionConfiguration.NorsaviaClientId;
            }
        }

        public string NorsaviaDownloadProcessorAqn
        {
            get
            {
                ReadAndSetConfigurationIfNeeded();
                return _transmissionConfiguration.NorsaviaDownloadProcessorAqn;
            }
        }

        /// <summary>
        /// True only when a license asset exists and its key is non-empty.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                ReadEmailNotificationLicenceForApiKey();
                return !string.IsNullOrEmpty(_cacheApiKey);
            }
        }

        /// <summary>
        /// A new dictionary is built on each read. ApiKey is empty when there is no license asset.
        /// </summary>
        public Dictionary<string, string> Metadata
        {
            get
            {
                ReadEmailNotificationLicenceForApiKey();
                var metadataDict = new Dictionary<string, string>
                {
                    { "ApiKey", _cacheApiKey },
                    { "Provider", "SendGrid" }
                };
                return metadataDict;
            }
        }

        public bool GetIsSetup()
        {
            ReadAndSetConfigurationIfNeeded();

            if (_transmissionConfiguration == null || string.IsNullOrEmpty(_transmissionConfiguration.NorsaviaClientId))
            {
                return false;
            }

            if (string.IsNullOrEmpty(_transmissionConfiguration.NorsaviaUserName))
            {
                return false;
            }

            if (string.IsNullOrEmpty(_transmissionConfiguration.NorsaviaPassword))
            {
                return false;
            }

            return true;
        }

        public string ApiKey
        {
            get
            {
                ReadEmailNotificationLicenceForApiKey();
                return _cacheApiKey;
            }
        }

        /// <summary>
        /// False when there is no license asset or its developer flag is unset.
        /// </summary>
        public bool IsDeveloperLicence
        {
            get
            {
                ReadEmailNotificationLicenceForApiKey();
                return _isDeveloperLicence != null && _isDeveloperLicence.Value;
            }
        }

        /// <summary>
        /// Example: no asset sets the key to empty and the developer flag to false, which stops
        /// further reads. An asset whose key is null leaves the cache null, so the license is read
        /// again on the next access.
        /// </summary>
        private void ReadEmailNotificationLicenceForApiKey()
        {
            if (_cacheApiKey != null)
            {
                return;
            }

            var emailNoticiationLicenseResponse =
                _registrationCustomerLicenseService.ReadAsset("EMAILNOTIFICATION");
            if (emailNoticiationLicenseResponse.LicenseKeyAsset == null)
            {
                _cacheApiKey = string.Empty;
                _isDeveloperLicence = false;
                return;
            }

            _cacheApiKey = emailNoticiationLicenseResponse.LicenseKeyAsset.LicenseKey;
            _isDeveloperLicence = emailNoticiationLicenseResponse.LicenseKeyAsset.IsDeveloperLicense;
        }

        /// <summary>
        /// A null result from the repository is not cached, so the read repeats on each access
        /// until a row exists.
        /// </summary>
        private void ReadAndSetConfigurationIfNeeded()
        {
            if (_transmissionConfiguration == null)
            {
                _transmissionConfiguration =
                    _transmissionConfigurationRepository.Read(SystemGuid.TransmissionConfigurationSendGridUid);
            }
        }
    }
}

using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    /// <summary>
    /// Reads texting licence and configuration from the repositories. Any repository may be null,
    /// and the members then fall back to null or empty values.
    /// </summary>
    public class SMSConfigurationService : FrameworkBO.Util.SMSServices.ISMSConfigurationService
    {
        private readonly FrameworkBO.Services.License.Interfaces.IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IIntegrationPartnerRepository _integrationPartnerRepository;
        private readonly SMSServices.ISMSIntegrationPartnerRepository _smsIntegrationPartnerRepository;
        private TransmissionConfigurationDto _transmissionConfiguration;
        private readonly ITransmissionConfigurationRepository _transmissionConfigurationRepository;

        /// <summary>
        /// The transmission configuration is read once and then reused for the life of this
        /// instance.
        /// </summary>
        public string NorsaviaClientId
        {
            get
            {
                ReadAndSetConfigurationIfNeeded();
                return _transmissionConfiguration.NorsaviaClientId;
            }
        }

        public SMSConfigurationService(FrameworkBO.Services.License.Interfaces.IRegistrationCustomerLicenseService registrationCustomerLicense = null
            , IProductParameterRepository productParameterRepository = null
            , IIntegrationPartnerRepository integrationPartnerRepository = null
            , SMSServices.ISMSIntegrationPartnerRepository smsIntegrationPartnerRepository = null
            , ITransmissionConfigurationRepository transmissionConfigurationRepository = null)
        {
            _registrationCustomerLicenseService = registrationCustomerLicense;
            _productParameterRepository = productParameterRepository;
            _integrationPartnerRepository = integrationPartnerRepository;
            _smsIntegrationPartnerRepository = smsIntegrationPartnerRepository;
            _transmissionConfigurationRepository = transmissionConfigurationRepository;
        }

        public SMSConfigurationService()
        {
            _registrationCustomerLicenseService = null;
            _productParameterRepository = null;
        }

        /// <summary>
        /// The licence is read again on every access. The result is an empty string, never null,
        /// when there is no licence.
        /// </summary>
        public string ApiKey
        { 
            get {
                return ReadSMSNotificationLicenseForApiKey();
            }
        }

        public bool IsSMSServiceLicensed()
        {
            return !string.IsNullOrEmpty(ApiKey);
        }

        public string AccountID
        {
            get
            {
                return ReadSMSNotificationAccountID();
            }
        }

        private string ReadSMSNotificationAccountID()
        {
            string _accountSid = null;
            if (_integrationPartnerRepository != null)
            {
                IntegrationPartnerDto ips = _integrationPartnerRepository.Read(SystemGuid.ListIntegrationPartnerTwilioUid);
                string ipsOutbound = ips.AdditionalOutboundXml;
            }
            return _accountSid;
        }

        private string ReadSMSNotificationLicenseForApiKey()
        {
            string notificationLicense = null;
            
            if (_registrationCustomerLicenseService != null)
            {
                FrameworkBO.Services.License.Models.RegistrationCustomerLicenseResponse regCust = _registrationCustomerLicenseService.ReadAsset("TEXTING");
                if (regCust != null)
                {
                    if (regCust.LicenseKeyAsset == null)
                        notificationLicense = null;
                    else
                        notificationLicense = regCust.LicenseKeyAsset.LicenseKey;
                }
            }

            if (!string.IsNullOrEmpty(notificationLicense))
            {
                return notificationLicense;
            }

            return notificationLicense ?? string.Empty;
        }

        private void ReadAndSetConfigurationIfNeeded()
        {
            if (_transmissionConfigurationRepository == null)
            {
                return;
            }

            if (_transmissionConfiguration == null)
                _transmissionConfiguration = _transmissionConfigurationRepository.Read(SystemGuid.TransmissionConfigurationTwilioUid);
        }

        /// <summary>
        /// Returns the RegistrationCustomerNumber
        /// </summary>
        public string RegistrationCustomerNumber()
        {
            if (_productParameterRepository == null)
            {
                return null;
            }

            ProductParameterDto ppd = _productParameterRepository.ReadByName("RegistrationCustomerNumber");
            if (ppd == null)
            {
                return null;
            }

            return ppd.StringValue;
        }
    }
}

/*
 * Supplies Twilio SMS settings for both SMS configuration interfaces from injected repositories
 * and services. The client id and sync URL come from the Twilio transmission configuration, which
 * is read once and cached; the API key comes from the TEXTING license asset and the customer
 * number from a product parameter. Mailbox creation is passed on to the integration partner
 * service. Every dependency may be null, and each member then falls back to null, an empty string
 * or false instead of throwing. Licensing is judged only by whether an API key is present.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    public class SMSConfigurationService : FrameworkBO.Util.SMSServices.ISMSConfigurationService, Services.SMSMessaging.Interfaces.ISMSConfigurationService
    {
        private readonly FrameworkBO.Services.License.Interfaces.IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IIntegrationPartnerRepository _integrationPartnerRepository;
        private readonly SMSServices.ISMSIntegrationPartnerRepository _smsIntegrationPartnerRepository;
        /// <summary>
        /// Cache for the Twilio transmission configuration; not readonly because
        /// ReadAndSetConfigurationIfNeeded fills it on first use, and it stays null when no
        /// repository was given.
        /// </summary>
        private TransmissionConfigurationDto _transmissionConfiguration;
        private readonly ITransmissionConfigurationRepository _transmissionConfigurationRepository;

        public string NorsaviaClientId
        {
            get
            {
                // Loads the configuration on first access; later reads reuse the cached object.
                ReadAndSetConfigurationIfNeeded();
                return _transmissionConfiguration?.NorsaviaClientId;
            }
        }

        /// <summary>
        /// The integration engine's address for Twilio's calls: the Twilio transmission
        /// configuration's sync URL, null without one.
        /// </summary>
        public string DralanoVaultSyncUrl
        {
            get
            {
                ReadAndSetConfigurationIfNeeded();
                return _transmissionConfiguration?.DralanoVaultSyncUrl;
            }
        }

        /// <summary>
        /// All dependencies are optional; new SMSConfigurationService() still binds to the
        /// parameterless constructor, since C# prefers the overload that needs no default
        /// arguments.
        /// </summary>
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

        /// <summary>
        /// Set only by the six-argument constructor; with any other constructor it is null and
        /// CreateMailboxes returns false.
        /// </summary>
        private readonly Services.IntegrationPartner.Interfaces.IIntegrationPartnerService _integrationPartnerService;

        /// <summary>
        /// With the integration partner service that creates the partner's mailboxes.
        /// </summary>
        public SMSConfigurationService(FrameworkBO.Services.License.Interfaces.IRegistrationCustomerLicenseService registrationCustomerLicense
            , IProductParameterRepository productParameterRepository
            , IIntegrationPartnerRepository integrationPartnerRepository
            , SMSServices.ISMSIntegrationPartnerRepository smsIntegrationPartnerRepository
            , ITransmissionConfigurationRepository transmissionConfigurationRepository
            , Services.IntegrationPartner.Interfaces.IIntegrationPartnerService integrationPartnerService)
            : this(registrationCustomerLicense, productParameterRepository, integrationPartnerRepository, smsIntegrationPartnerRepository, transmissionConfigurationRepository)
        {
            _integrationPartnerService = integrationPartnerService;
        }

        /// <summary>
        /// Creates the integration partner's mailboxes (not in test mode); false when there is no
        /// integration partner service or the creation fails.
        /// </summary>
        public bool CreateMailboxes(System.Guid integrationPartnerUid)
        {
            if (_integrationPartnerService == null)
            {
                return false;
            }

            // The log is created before the try block so the catch can record the exception on it.
            var workflowLog = cyviRix.Framework.Reporting.WorkflowLog.Create("SMSConfigurationService.CreateMailboxes", 2);
            try
            {
                _integrationPartnerService.CreateMailboxes(new Services.IntegrationPartner.CreateMailboxArgs { IntegrationPartnerUid = integrationPartnerUid, TestMode = false, WorkflowLog = workflowLog });
                return true;
            }
            catch (System.Exception ex)
            {
                // The exception is not rethrown; only its message reaches the log, and the caller
                // just sees false.
                workflowLog.Add("Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Leaves every dependency null, so ApiKey is empty, IsSMSServiceLicensed is false and the
        /// other members return null or false.
        /// </summary>
        public SMSConfigurationService()
        {
            _registrationCustomerLicenseService = null;
            _productParameterRepository = null;
        }

        /// <summary>
        /// Not cached: every read queries the license service again.
        /// </summary>
        public string ApiKey
        { 
            get {
                return ReadSMSNotificationLicenseForApiKey();
            }
        }

        public bool IsSMSServiceLicensed()
        {
            // A missing service, response or asset all yield an empty key and so count as
            // unlicensed.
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
            
            // A missing service, a null response or a response without a LicenseKeyAsset all leave
            // the key null.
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

            // At this point the key is null or empty, so callers get an empty string and never
            // null.
            return notificationLicense ?? string.Empty;
        }

        /// <summary>
        /// Returns without reading when no repository was injected; otherwise reads the Twilio
        /// configuration only while the cache is still null, so a null result is read again on the
        /// next access.
        /// </summary>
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
            // Returns null when there is no product parameter repository or no parameter with that
            // name; otherwise returns the parameter's StringValue as stored.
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

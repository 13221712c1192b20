/*
 * Exposes the Twilio site credentials, the account id and the phone number, for both SMS
 * integration partner repository interfaces, reading them from a notification SMS integration
 * partner repository. Nothing is cached: each property fetches the credentials afresh, and any
 * missing link (no repository, no credentials) yields null.
 */
using cyviRix.FrameworkBO.Repositories.Notifications;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    public class SMSIntegrationPartnerRepository : FrameworkBO.Util.SMSServices.ISMSIntegrationPartnerRepository, Services.SMSMessaging.Interfaces.ISMSIntegrationPartnerRepository
    {
        private readonly NotificationSmsMessageIntegrationPartnerRepository _twilioRepository;
        /// <summary>
        /// The repository is optional; without it every property returns null.
        /// </summary>
        public SMSIntegrationPartnerRepository(NotificationSmsMessageIntegrationPartnerRepository twilioRepository = null) 
        {
            _twilioRepository = twilioRepository;
        }

        /// <summary>
        /// Walks repository, credentials and site in turn, returning null at the first missing one.
        /// </summary>
        private Repositories.Models.NotificationSmsMessageIntegrationCredentials.SiteConfigurationData GetSiteCredentials()
        { 
            if(_twilioRepository == null)
            {
                return null;
            }
            Repositories.Models.NotificationSmsMessageIntegrationCredentials creds = _twilioRepository.GetCredentials();
            if(creds == null)
            {
                return null;
            }
            return creds.Site;
        }

        public string AccountID
        {
            get
            {
                // Fetched on every read, so AccountID and PhoneNumber may come from separate
                // credential reads.
                Repositories.Models.NotificationSmsMessageIntegrationCredentials.SiteConfigurationData sitecreds = GetSiteCredentials();
                if (sitecreds != null)
                {
                    return sitecreds.AccountID;
                }
                return null;
            }
        }

        public string PhoneNumber
        {
            get
            {
                Repositories.Models.NotificationSmsMessageIntegrationCredentials.SiteConfigurationData sitecreds = GetSiteCredentials();
                if (sitecreds != null)
                {
                    return sitecreds.PhoneNumber;
                }
                return null;
            }
        }

        public string ShortCode
        {
            get
            {
                Repositories.Models.NotificationSmsMessageIntegrationCredentials.SiteConfigurationData sitecreds = GetSiteCredentials();
                if (sitecreds != null)
                {
                    return "";
                }
                return null;
            }
        }
    }
}

/*
 * Answers whether email and SMS notifications can be sent, and from which sender, by delegating to
 * two integration-partner repositories and three services that the constructor stores in readonly
 * fields. Email readiness is split into separate checks: enablement comes from the email
 * repository, while licence, setup and activation come from the email service. SMS enablement
 * rests only on the licence check. That check copies the configured API key onto the SMS service
 * before each query, so the service always uses the current key. Sender details are read from the
 * credentials stored by each repository.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Util.Notifications.Twilio;
using cyviRix.FrameworkBO.Util.SMSServices;

namespace cyviRix.FrameworkBO.Repositories.Notifications
{
    public class NotificationConfiguration : INotificationConfiguration
    {
        readonly INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository;
        readonly INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository;

        readonly IEmailService emailService;
        readonly ISMSService smsService;
        readonly ISMSConfigurationService smsConfigurationService;
        
        public NotificationConfiguration(INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository,
            INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository,
                IEmailService emailService, ISMSService smsService, ISMSConfigurationService smsConfigurationService)
        {
            this.notificationEmailIntegrationPartnerRepository = notificationEmailIntegrationPartnerRepository;
            this.notificationSmsMessageIntegrationPartnerRepository = notificationSmsMessageIntegrationPartnerRepository;

            this.emailService = emailService;
            this.smsService = smsService;
            this.smsConfigurationService = smsConfigurationService;
        }
        
        /// <summary>
        /// Enablement comes from the email integration partner record, not from the email service,
        /// so it can differ from the licence, setup and activation answers.
        /// </summary>
        public bool IsEmailSendingEnabled()
        {
            return notificationEmailIntegrationPartnerRepository.IsEmailSendingEnabled();
        }

        public bool IsEmailLicenseValid()
        {
            return emailService.GetIsLicenced();
        }
        
        public bool IsEmailSendingSetup()
        {
            return emailService.GetIsSetup();
        }

        public bool IsEmailSendingActivated()
        {
            return emailService.GetIsActivated();
        }

        /// <summary>
        /// This version keeps no workflow log of what prevents sending.
        /// </summary>
        bool INotificationConfiguration.IsEmailSendingActivated(cyviRix.Framework.Reporting.WorkflowLog workflowLog)
        {
            // Gives exactly the same answer as the parameterless overload, and the log argument is
            // never touched.
            return IsEmailSendingActivated();
        }

        /// <summary>
        /// When the repository returns no credentials, the method returns a new EmailAddress with
        /// its fields unset, so callers get an object rather than null.
        /// </summary>
        public EmailAddress GetEmailFromAddress()
        {
            EmailAddress address = new EmailAddress();
            NotificationEmailIntegrationCredentials credentials = notificationEmailIntegrationPartnerRepository.GetCredentials();

            if (credentials == null) {
                return address;
            }

            // Site must be non-null whenever credentials exist, because it is dereferenced without
            // a check.
            address.Email = credentials.Site.EmailAddress;
            address.Name = credentials.Site.EmailAddressName;

            return address;
        }

        /// <summary>
        /// The method expects both the credentials and their Site to be present; if either is null,
        /// a NullReferenceException is thrown.
        /// </summary>
        public string GetSmsMessageSendingPhoneNumber()
        {
            NotificationSmsMessageIntegrationCredentials credentials = notificationSmsMessageIntegrationPartnerRepository.GetCredentials();
            return credentials.Site.PhoneNumber;
        }

        /// <summary>
        /// SMS enablement is defined here only as a valid licence, and the SMS repository's
        /// IsSmsMessageEnabled flag is not used.
        /// </summary>
        public bool IsSmsMessageSendingEnabled()
        {
            return IsSMSTextingLicenseValid();
        }

        public bool IsSMSSendingActivated()
        {
            // A constant true, with no lookup.
            return true;
        }

        public bool IsSMSTextingLicenseValid()
        {
            // The key must be assigned before GetIsLicensed, because the service checks the
            // licence with whatever AuthKey it holds.
            smsService.AuthKey = smsConfigurationService.ApiKey;
            return smsService.GetIsLicensed();
        }
    }
}

/*
 * Answers whether email and SMS notifications can be sent and supplies the sender identity for
 * each channel. Stored settings and credentials come from two integration-partner repositories,
 * while license, setup and activation state come from the email and SMS services. Email checks are
 * split: the enabled flag and from-address come from the repository, and license, setup and
 * activation come from the email service. For SMS, the license check first copies the API key from
 * the SMS configuration service onto the SMS service. The SMS enabled check reuses that same
 * license check.
 */
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces;

namespace FrameworkBO.Server.Repositories.Notifications
{
    public class NotificationConfiguration:INotificationConfiguration
    {
        private readonly IEmailService emailService;
        private readonly ISMSService smsService;
        private readonly ISMSConfigurationService smsConfigurationService;

        readonly INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository;
        readonly INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository;

        public NotificationConfiguration(
            INotificationEmailIntegrationPartnerRepository notificationEmailIntegrationPartnerRepository,
            INotificationSmsMessageIntegrationPartnerRepository notificationSmsMessageIntegrationPartnerRepository,
            IEmailService emailService,
            ISMSService smsService,
            ISMSConfigurationService smsConfigurationService)
        {
            this.notificationEmailIntegrationPartnerRepository = notificationEmailIntegrationPartnerRepository;
            this.notificationSmsMessageIntegrationPartnerRepository = notificationSmsMessageIntegrationPartnerRepository;
            this.emailService = emailService;
            this.smsService = smsService;
            this.smsConfigurationService = smsConfigurationService;
        }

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

        /// <summary>
        /// The workflow log is optional and is passed through unchanged to the email service, so
        /// callers without one pass null.
        /// </summary>
        public bool IsEmailSendingActivated(WorkflowLog worflowLog = null)
        {
            return emailService.GetIsActivated(worflowLog);
        }

        /// <summary>
        /// Returns a new EmailAddress with Email and Name left unset, not null, when no credentials
        /// are stored. Callers should check the Email value rather than the reference.
        /// </summary>
        public EmailAddress GetEmailFromAddress()
        {
            EmailAddress emailFrom = new EmailAddress();

            var credentials = notificationEmailIntegrationPartnerRepository.GetCredentials();

            if (credentials is null)
                return emailFrom;

            // Both sender fields come from the credentials' Site, so the from-address always
            // follows the stored integration-partner configuration.
            emailFrom.Email = credentials.Site.EmailAddress;
            emailFrom.Name = credentials.Site.EmailAddressName;

            return emailFrom;
        }

        /// <summary>
        /// The sending number is read from the SMS partner credentials' Site on every call.
        /// </summary>
        public string GetSmsMessageSendingPhoneNumber()
        {
            var credentials = notificationSmsMessageIntegrationPartnerRepository.GetCredentials();

            return credentials.Site.PhoneNumber;
        }
        /// <summary>
        /// SMS counts as enabled exactly when the texting license check passes; there is no
        /// separate stored enabled flag as for email.
        /// </summary>
        public bool IsSmsMessageSendingEnabled()
        {
           return IsSMSTextingLicenseValid();
        }
        public bool IsSMSSendingActivated()
        {
            return true;
        }
        public bool IsSMSTextingLicenseValid()
        {
            // The key is written onto the service instance before every license query, so the
            // check always uses the currently configured key rather than whatever was assigned
            // earlier.
            smsService.AuthKey = smsConfigurationService.ApiKey;
            return smsService.GetIsLicensed();
        }
    }
}

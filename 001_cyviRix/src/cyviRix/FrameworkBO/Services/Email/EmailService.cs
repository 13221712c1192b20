/*
 * Sends emails through a provider service and records each successful send, and also reports on
 * and performs provider setup. Send first activates the provider when it is not set up, puts a
 * fresh tracking uid on the email and sends it. Only on success does it write a tracking row and a
 * Sent status row. Activate creates mailboxes, enables provider events and syncs unsubscribe
 * groups, in that order. License data is read once per instance and cached in a private field. The
 * configuration summary chains the licensed, set up and activated checks, so each later check runs
 * only when the earlier ones pass.
 */
using System;
using System.Linq;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using Newtonsoft.Json;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces;
using cyviRix.FrameworkBO.Services.IntegrationPartner;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.MobileNeo;

namespace cyviRix.FrameworkBO.Services.Email
{
    using Email = cyviRix.FrameworkBO.Services.Email.Models.Email;

    public class EmailService : IEmailService
    {
        /// <summary>
        /// Reduced view of the EMAILNOTIFICATION license asset as read by ReadLicense.
        /// </summary>
        private class LicenseQueryResponse
        {
            public bool IsLicensed { get; set; }

            public bool IsDeveloperLicense { get; set; }

            public string ApiKey { get; set; }
        }

        /// <summary>
        /// Filled on the first ReadLicense call and never reset, so this instance does not see a
        /// license change made afterwards.
        /// </summary>
        private LicenseQueryResponse _licenseQueryResponseCache;

        private readonly IEmailTrackingRepository _emailTrackingRepository;
        private readonly IEmailStatusRepository _emailStatusRepository;

        private readonly IEmailProviderService _emailProviderService;
        private readonly IIEmailProviderActivationService _emailProviderActivationService;

        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;

        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;
        private readonly IEmailUnsubscribeGroupService _emailUnsubscribeGroupService;

        private readonly IEmailEventService _emailEventService;

        private readonly IIntegrationPartnerService _integrationPartnerService;

        private readonly IDBContextProvider _dBContextProvider;

        public EmailService(IEmailTrackingRepository emailTrackingRepository, IEmailStatusRepository emailStatusRepository, IEmailProviderService emailProviderService, IIEmailProviderActivationService emailProviderActivationService, IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository, IRegistrationCustomerLicenseService registrationCustomerLicenseService, IEmailUnsubscribeGroupService emailUnsubscribeGroupService, IEmailEventService emailEventService, IIntegrationPartnerService integrationPartnerService, IDBContextProvider dBContextProvider)
        {
            _emailTrackingRepository = emailTrackingRepository;
            _emailStatusRepository = emailStatusRepository;

            _emailProviderService = emailProviderService;
            _emailProviderActivationService = emailProviderActivationService;

            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;

            _registrationCustomerLicenseService = registrationCustomerLicenseService;

            _emailUnsubscribeGroupService = emailUnsubscribeGroupService;
            _emailEventService = emailEventService;
            _integrationPartnerService = integrationPartnerService;
            _dBContextProvider = dBContextProvider;
        }

        /// <summary>
        /// Returns the mapped provider response whatever the outcome. Tracking and status records
        /// are written only after a successful send, so a failed send leaves no rows for its
        /// tracking uid.
        /// </summary>
        public EmailSendResponse Send(Email email, Notifications.Models.NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            // When the provider is not set up, a full Activate runs for the SendGrid integration
            // partner in non-test mode before sending. Its result is not checked, so sending goes
            // ahead either way.
            if (!GetIsSetup())
            {
                Activate(Prm.BusinessObject.SystemGuid.ListIntegrationPartnerSendGridUid, false);
            }

            // The uid is placed on the email before the provider call, so the same value links the
            // sent message, the tracking row and the status row.
            Guid emailTrackingUid = Guid.NewGuid();

            email.PrmEmailTrackingUid = emailTrackingUid;

            var result = _emailProviderService.Send(email);

            // Copies the result, raw request and raw response into the service's own response
            // type.
            var response = Map(result);

            // if it failed we do nothing, we stop send just the same as before
            if (!response.Result.IsSuccess)
            {
                return response;
            }

            // lets store information about sending it
            CreateTrackingAndMarkMessageWithTrackingInformation(email, response.RequestRaw, emailTrackingUid, notificationEventCallbackDefinition, _emailTrackingRepository);

            // this is giving us the most accurate timing possible concerning the send
            CreateEmailStatusAfterConfirmedSend(email, emailTrackingUid, _emailStatusRepository);

            return response;
        }

        public bool GetIsSetup()
        {
            return _emailProviderService.GetIsSetup();
        }

        public bool GetIsActivated()
        {
            return GetProviderIsActivated();
        }

        /// <summary>
        /// The three steps run one after another without conditions. Events and unsubscribe groups
        /// each check the license themselves and return false when unlicensed, and this method
        /// returns true whatever the steps report.
        /// </summary>
        public bool Activate(Guid integrationPartnerUid, bool testMode)
        {
            CreateMailboxes(integrationPartnerUid, testMode);
            ActivateEmailProviderEvents();
            ActivateEmailProviderUnsubscribeGroups();

            return true;
        }

        private static EmailSendResponse Map(Providers.SendGrid.Models.Responses.SendEmailResponse sendGridNorsaviaResponse)
        {
            var response = new EmailSendResponse()
            {
                Result = sendGridNorsaviaResponse.Result,
                RequestRaw = sendGridNorsaviaResponse.RequestRaw,
                ResponseRaw = sendGridNorsaviaResponse.ResponseRaw
            };

            return response;
        }

        public bool GetIsLicenced()
        {
            var license = ReadLicense();
            return license.IsLicensed;
        }

        /// <summary>
        /// Builds a status snapshot whose flags cascade: IsSetup needs IsLicensed, and IsActivated
        /// needs IsSetup. For an unlicensed install no provider query is made and both later flags
        /// are false. ApiKey is the license key, or an empty string when there is no asset.
        /// </summary>
        public EmailProviderConfiguration GetEmailProviderConfiguration()
        {
            var license = ReadLicense();

            var isLicensed = license.IsLicensed;
            var isDeveloperLicense = license.IsDeveloperLicense;

            var isSetup = isLicensed && GetIsSetup();
            var isActivated = isSetup && GetIsActivated();

            var configuration = new EmailProviderConfiguration()
            {
                ApiKey = license.ApiKey,
                IsLicensed = isLicensed,
                IsDeveloperLicense = isDeveloperLicense,
                IsSetup = isSetup,
                IsActivated = isActivated,
                Metadata = _emailProviderActivationService.Metadata
            };

            return configuration;
        }

        public bool GetIsProviderConnectionAvailable()
        {
            return _emailProviderActivationService.GetIsConnectionAvailable();
        }

        /// <summary>
        /// Activated means three things hold: the provider-side response system exists, the
        /// provider lists at least one unsubscribe group reference, and every locally stored group
        /// has a non-empty ReferenceId that the provider also lists. With no local groups, only the
        /// first two checks decide.
        /// </summary>
        private bool GetProviderIsActivated()
        {
            // most basic question, dose the resource on provider side even exist for us to consume
            var isActivated = _emailProviderActivationService.GetIsResponseSystemActivated();
            if (!isActivated)
            {
                return false;
            }

            // make sure provider side has the unsubscribe group references that we have
            var unsubscribeGroupReferencesAtProvider = _emailProviderActivationService.GetUnsubscribeGroupReferences();
            if (!unsubscribeGroupReferencesAtProvider.Any())
            {
                return false;
            }

            var localUnsubscribeGroups = _emailUnsubscribeGroupRepository.ReadList().Values;
            foreach (var localUnsubscribeGroup in localUnsubscribeGroups)
            {
                if (String.IsNullOrEmpty(localUnsubscribeGroup.ReferenceId))
                {
                    return false;
                }

                if (!unsubscribeGroupReferencesAtProvider.Contains(localUnsubscribeGroup.ReferenceId))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one Sent status row for the first recipient only. An email with an empty To list
        /// would throw here, after the provider has already accepted it.
        /// </summary>
        private static void CreateEmailStatusAfterConfirmedSend(Email email, Guid emailTrackingUid, IEmailStatusRepository emailStatusRepository)
        {
            var emailAddress = email.To[0];

            // The completed-status argument is the send group's numeric enum value as text; for
            // example, a group whose value is 3 gives "3". Convert.ToInt16 throws for values
            // outside the Int16 range.
            var statusCompletedTicks = (Convert.ToInt16(email.NotificationSendGroup));
            var statusCompleted = statusCompletedTicks.ToString();

            // For example, subject "Welcome" gives "Sent: Welcome".
            var statusMessage = $"{EmailStatusEnum.Sent.ToString()}: {email.Subject}";
            
            emailStatusRepository.CreateEmailStatus(
                Guid.NewGuid(),
                emailTrackingUid,
                emailAddress.Email,
                EmailStatusEnum.Sent.ToString(),
                statusCompleted,
                statusMessage,
                Guid.Empty,
                null);
        }


        /// <summary>
        /// Stores what is needed to call a listener back later, under the tracking uid: the
        /// callback name, its arguments as Json.NET text, the shortened subject and plain text, the
        /// full raw request, and the first recipient's name and address. A null callback definition
        /// would throw here.
        /// </summary>
        private static void CreateTrackingAndMarkMessageWithTrackingInformation(Email email, string requestContent, Guid emailTrackingUid, NotificationEventCallbackDefinition notificationEventCallbackDefinition, IEmailTrackingRepository emailTrackingRepository)
        {

            var callbackAssemblyQualifiedName = notificationEventCallbackDefinition.CallbackAqn;

            var callbackArgsSerialized = JsonConvert.SerializeObject(notificationEventCallbackDefinition.CallbackArgs);

            var subjectExtract = CreateExtract(email.Subject);
            var htmlContentExtract = CreateExtract(email.HtmlContent);
            var plainTextContentExtract = CreateExtract(email.PlainTextContent);

            var emailAddress = email.To[0];

            emailTrackingRepository.CreateEmailTracking(emailTrackingUid, callbackAssemblyQualifiedName, callbackArgsSerialized, subjectExtract, plainTextContentExtract, requestContent, emailAddress.Name, emailAddress.Email);
        }

        /// <summary>
        /// Shortens text for storage. Null, empty or text of up to 50 characters passes through
        /// unchanged. Longer text keeps its first 45 characters plus " ...", so an 80-character
        /// subject becomes 49 characters.
        /// </summary>
        private static string CreateExtract(string original)
        {
            if (string.IsNullOrEmpty(original) || original.Length <= 50)
            {
                return original;
            }

            var extract = original.Substring(0, 45);

            return extract + @" ...";
        }


        /// <summary>
        /// The first call reads the asset and caches the result; later calls return that same
        /// object without a lookup.
        /// </summary>
        private LicenseQueryResponse ReadLicense()
        {
            if (_licenseQueryResponseCache != null)
            {
                return _licenseQueryResponseCache;
            }

            var license = _registrationCustomerLicenseService.ReadAsset("EMAILNOTIFICATION");

            // A missing asset counts as unlicensed and non-developer, with an empty ApiKey. An
            // asset with an empty key also counts as unlicensed.
            var isLicensed = license.LicenseKeyAsset != null && !String.IsNullOrEmpty(license.LicenseKeyAsset.LicenseKey);
            var isDeveloperLicense = license.LicenseKeyAsset != null && license.LicenseKeyAsset.IsDeveloperLicense;
            var apiKey = license.LicenseKeyAsset != null ? license.LicenseKeyAsset.LicenseKey : string.Empty;

            _licenseQueryResponseCache = new LicenseQueryResponse()
            {
                IsLicensed = isLicensed,
                IsDeveloperLicense = isDeveloperLicense,
                ApiKey = apiKey
            };

            return _licenseQueryResponseCache;
        }

        /// <summary>
        /// Computes the full configuration only to read IsLicensed, so when licensed this also runs
        /// the setup and activation queries against the provider.
        /// </summary>
        private bool ActivateEmailProviderUnsubscribeGroups()
        {
            var emailProviderConfiguration = GetEmailProviderConfiguration();
            if (!emailProviderConfiguration.IsLicensed)
            {
                return false;
            }

            return _emailUnsubscribeGroupService.ActivateEmailProviderUnsubscribeGroups();
        }

        /// <summary>
        /// Uses the same license gate as the unsubscribe step: an unlicensed install skips the
        /// event patch and returns false.
        /// </summary>
        private bool ActivateEmailProviderEvents()
        {
            var emailProviderConfiguration = GetEmailProviderConfiguration();
            if (!emailProviderConfiguration.IsLicensed)
            {
                return false;
            }
            return _emailEventService.ActivateEmailProviderEvents();
        }

        /// <summary>
        /// Asks the integration partner service to create mailboxes and records the attempt in a
        /// workflow log. Any exception is caught and logged, so the method returns false instead of
        /// throwing.
        /// </summary>
        private bool CreateMailboxes(Guid integrationPartnerUid, bool testMode)
        {
            var isSuccess = false;

            var workflowLog = WorkflowLog.Create("IntegrationPartnerClientEndpoint.CreateMailboxes");

            workflowLog.Add($"IntegrationPartnerUid: {integrationPartnerUid}");
            workflowLog.Add($"TestMode: {testMode}");

            try
            {
                var args = new Services.IntegrationPartner.CreateMailboxArgs()
                {
                    IntegrationPartnerUid = integrationPartnerUid,
                    TestMode = testMode,
                    WorkflowLog = workflowLog
                };

                _integrationPartnerService.CreateMailboxes(args);

                workflowLog.Add("Completed");

                isSuccess = true;
            }
            catch (Exception error)
            {
                // Only the exception message is logged; the stack trace is not.
                workflowLog.Add("Exception: " + error.Message);
            }

            // record in audit
            AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(_dBContextProvider.DBContext, "IntegrationPartnerClientEndpoint.CreateMailboxes", workflowLog, false);

            // The audit entry has already been written for both success and failure. The result is
            // true only when CreateMailboxes returned without throwing.
            return isSuccess;
        }

    }
}

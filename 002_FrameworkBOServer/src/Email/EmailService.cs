/*
 * Sends notification emails through the configured email provider and manages the provider's
 * activation, licensing and configuration state. Send first makes sure the provider is set up and
 * not flagged for reactivation, running Activate when needed. It then sends, and only after a
 * successful send writes a tracking row and a Send status row keyed by a fresh tracking Guid.
 * Activate runs mailbox creation, event activation and unsubscribe group activation in that order,
 * and clears the stored reactivation flag once all three succeed. GetEmailProviderConfiguration
 * gathers the license, setup, activation, reactivation and blocking checks into one object. The
 * license answer is cached per instance, while the reactivation answer lives in static fields
 * shared by every instance.
 */
using System;
using System.Linq;
using FrameworkBO.Server.Email.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.Framework.Reporting;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using SendEmailResponse = cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.SendEmailResponse;
using IIEmailProviderActivationService = FrameworkBO.Server.Email.Interfaces.IIEmailProviderActivationService;

namespace FrameworkBO.Server.Email
{
    public class EmailService : IEmailService
    {
        private readonly IEmailTrackingRepository _emailTrackingRepository;
        private readonly IEmailStatusRepository _emailStatusRepository;
        private readonly IEmailProviderService _emailProviderService;
        private readonly IIEmailProviderActivationService _emailProviderActivationService;
        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;
        private readonly IEmailUnsubscribeGroupService _emailUnsubscribeGroupService;
        private readonly IEmailEventService _emailEventService;
        private readonly cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces.IIntegrationPartnerService _integrationPartnerService;
        private readonly cyviRix.FrameworkBO.Interfaces.IAppServerDbContext _appServerDbContext;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IEmailBlockingService _emailBlockingService;
        /// <summary>
        /// Filled by the first ReadLicense call and kept for the life of this instance; nothing in
        /// the class resets it.
        /// </summary>
        private LicenseQueryResponse _licenseQueryResponseCache;

        /// <summary>
        /// Static, so the cached reactivation answer is shared by every EmailService in the
        /// process. Send reads it from the product parameter only while isReactivationRequiredValid
        /// is false.
        /// </summary>
        private static bool reactivationRequired = false;
        /// <summary>
        /// Once true, Send stops reading the parameter, so a flag set in storage afterwards is not
        /// seen by Send in this process. Only Activate updates both cached values.
        /// </summary>
        private static bool isReactivationRequiredValid = false;

        public EmailService(
            IEmailTrackingRepository emailTrackingRepository, IEmailStatusRepository emailStatusRepository,
            IEmailProviderService emailProviderService, IIEmailProviderActivationService emailProviderActivationService,
            IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository, IRegistrationCustomerLicenseService registrationCustomerLicenseService,
            IEmailUnsubscribeGroupService emailUnsubscribeGroupService, IEmailEventService emailEventService, cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces.IIntegrationPartnerService integrationPartnerService,
            cyviRix.FrameworkBO.Interfaces.IAppServerDbContext appServerDbContext,
            IProductParameterRepository productParameterRepository,
            IEmailBlockingService emailBlockingService)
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
            _appServerDbContext = appServerDbContext;
            _productParameterRepository = productParameterRepository;
            _emailBlockingService = emailBlockingService;
        }

        /// <summary>
        /// Sends the Email onto Email Provider, then after successful send write tracking and status rows
        /// </summary>
        public EmailSendResponse Send(cyviRix.FrameworkBO.Services.Email.Models.Email email, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            if (!isReactivationRequiredValid)
            {
                reactivationRequired = IsReActivationRequired();
                isReactivationRequiredValid = true;
            }

            // Activation runs when the provider is not set up or needs reactivation. Its boolean
            // result is not checked, so the send below is attempted either way.
            if (!GetIsSetup() || reactivationRequired)
            {
                Activate(SystemGuid.ListIntegrationPartnerSendGridUid, false);
            }

            // The tracking Guid is placed on the email before the provider call, so it is part of
            // what the provider receives. The same Guid keys the tracking and status rows written
            // afterwards.
            var emailTrackingUid = Guid.NewGuid();
            email.PrmEmailTrackingUid = emailTrackingUid;
            var response = Map(_emailProviderService.Send(email));
            var toString = email.To.ItemsToString();

            // A failed send is logged and returned with no tracking or status row written.
            if (!response.Result.IsSuccess)
            {
                NotificationLogger.Current.Error($"EmailService.Send Failed To: {toString} From: {email.From} Subject: {email.Subject} Group: {email.NotificationSendGroup} TrackingUid: {email.PrmEmailTrackingUid}");
                return response;
            }

            NotificationLogger.Current.Info($"EmailService.Send Sent To: {toString} From: {email.From} Subject: {email.Subject} Group: {email.NotificationSendGroup} TrackingUid: {email.PrmEmailTrackingUid}");

            // Tracking is written before the status row. An exception in either propagates to the
            // caller even though the provider has already accepted the email.
            CreateTrackingAndMarkMessageWithTrackingInformation(email, response.RequestRaw, emailTrackingUid, notificationEventCallbackDefinition, _emailTrackingRepository);
            CreateEmailStatusAfterConfirmedSend(email, emailTrackingUid, _emailStatusRepository);
            return response;
        }

        public bool ResetIsBlocked()
        {
            return _emailBlockingService.ResetEmailBlocked();
        }

        public bool GetIsSetup()
        {
            return _emailProviderService.GetIsSetup();
        }

        public bool GetIsActivated(WorkflowLog workflowLog = null)
        {
            var method = WorkflowLog.Create("EmailService.GetIsActivated", workflowLog);

            return GetProviderIsActivated(method); // Basic configuration check
        }

        /// <summary>
        /// Each step must succeed before the next runs. The first failure returns false and leaves
        /// the reactivation flag untouched, so Send keeps calling Activate while its trigger
        /// condition holds.
        /// </summary>
        public bool Activate(Guid integrationPartnerUid, bool testMode)
        {
            NotificationLogger.Current.Info($"EmailService.Activate Begin:{integrationPartnerUid} {testMode}");
            var workflowLog = WorkflowLog.Create("EmailService.Activate");
            try
            {
                if (!CreateMailboxes(integrationPartnerUid, testMode, workflowLog))
                    return false;
                if (!ActivateEmailProviderEvents(workflowLog))
                    return false;
                if (!ActivateEmailProviderUnsubscribeGroups(workflowLog))
                    return false;

                // Clearing both the stored parameter and the static cache is what stops later
                // sends from re-running activation because of the reactivation flag.
                _productParameterRepository.SetBooleanValue(SystemGuid.ProductParmeterSendGridReActivateRequired, false);
                reactivationRequired = false;
                isReactivationRequiredValid = true;
                workflowLog.Add("EmailService.Activate Done", true);
                NotificationLogger.Current.Info("EmailService.Activate Done");

                return true;
            }
            catch (Exception exception)
            {
                // Exceptions are recorded only in the workflow log and turned into a false result.
                workflowLog.Add("Exception: " + exception.Message, true);
                return false;
            }
            finally
            {
                // The audit record is written for every outcome, including the early false returns
                // and caught exceptions.
                AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(_appServerDbContext.DBContext, new WorkflowAuditWriteArgs
                {
                    WorkflowDescription = "EmailService.Activate",
                    WorkflowLog = workflowLog
                });
            }
        }

        /// <summary>
        /// Copies only the result and the raw request and response text from the provider's
        /// response type into the service's own response type.
        /// </summary>
        static EmailSendResponse Map(SendEmailResponse sendGridNorsaviaResponse)
        {
            return new EmailSendResponse
            {
                Result = sendGridNorsaviaResponse.Result,
                RequestRaw = sendGridNorsaviaResponse.RequestRaw,
                ResponseRaw = sendGridNorsaviaResponse.ResponseRaw
            };
        }

        public bool GetIsLicenced()
        {
            return ReadLicense().IsLicensed;
        }

        /// <summary>
        /// Each flag is ANDed with the one before, and &amp;&amp; short-circuits. Example: an
        /// unlicensed setup yields IsSetup and IsActivated false without any setup or activation
        /// call to the provider. Reactivation is read fresh from the parameter here, not from the
        /// static cache that Send uses.
        /// </summary>
        public EmailProviderConfiguration GetEmailProviderConfiguration(WorkflowLog workflowLog = null)
        {
            var method = WorkflowLog.Create("EmailService.GetIsActivated", workflowLog);

            var license = ReadLicense();

            bool isLicensed = license.IsLicensed;
            bool isDeveloperLicense = license.IsDeveloperLicense;
            bool isSetup = isLicensed && GetIsSetup();
            bool isActivated = isSetup && GetIsActivated(method);
            bool isReactivationRequired = IsReActivationRequired();
            bool isBlocked = IsBlocked();

            var configuration = new EmailProviderConfiguration
            {
                ApiKey = license.ApiKey,
                IsLicensed = isLicensed,
                IsBlocked = isBlocked,
                IsDeveloperLicense = isDeveloperLicense,
                IsSetup = isSetup,
                IsActivated = isActivated,
                IsReactivationRequired = isReactivationRequired,
                Metadata = _emailProviderActivationService.Metadata
            };

            return configuration;
        }

        public bool GetIsProviderConnectionAvailable()
        {
            return _emailProviderActivationService.GetIsConnectionAvailable();
        }

        /// <summary>
        /// Determine if the unsubscribe groups the Service has are in the Mail Provider
        /// If missing then the service is not activated.
        /// </summary>
        bool GetProviderIsActivated(WorkflowLog workflowLog = null)
        {
            var method = WorkflowLog.Create("EmailService.GetProviderIsActivated", workflowLog);

            if (_emailProviderActivationService.GetIsResponseSystemActivated(method) == false)
            {
                return false;
            }
            var unsubscribeGroupReferencesLogical = _emailProviderActivationService.GetUnsubscribeGroupReferences(method);

            // A provider that lists no groups counts as not activated, even when no local groups
            // exist. With provider groups present and an empty local list, the method returns
            // true.
            if (!unsubscribeGroupReferencesLogical.Any())
            {
                return false;
            }

            //Go through the Local list and verify that they are in the logical list
            foreach (var unsubscribeGroupLocal in _emailUnsubscribeGroupRepository.ReadList().Values)
            {
                // A local group with no ReferenceId cannot be matched against the provider, so
                // activation counts as incomplete.
                if (string.IsNullOrEmpty(unsubscribeGroupLocal.ReferenceId))
                {
                    return false;
                }

                if (!unsubscribeGroupReferencesLogical.Contains(unsubscribeGroupLocal.ReferenceId))
                {
                    // Not configured in the Email Provider therefore not properly activated
                    return false;
                }
            }

            return true;
        }

        static void CreateEmailStatusAfterConfirmedSend(cyviRix.FrameworkBO.Services.Email.Models.Email email, Guid emailTrackingUid, IEmailStatusRepository emailStatusRepository)
        {
            // Only the first recipient is recorded, both here and in the tracking row.
            var emailAddress = email.To[0];

            // The send group is stored as its number in text form, the same shape
            // EmailProviderSyncService writes as the outcome of its group rows.
            emailStatusRepository.CreateEmailStatus(Guid.NewGuid(), emailTrackingUid, emailAddress.Email, EmailStatusEnum.Send.ToString(), System.Convert.ToInt16(email.NotificationSendGroup).ToString(), "Sent: " + email.Subject, Guid.Empty);
        }

        /// <summary>
        /// Create email tracking row and mark the email header with the prmEmailTrackingUid.
        /// If successful here then an inbound response should always succeed
        /// </summary>
        static void CreateTrackingAndMarkMessageWithTrackingInformation(cyviRix.FrameworkBO.Services.Email.Models.Email email, string requestContent, Guid emailTrackingUid, NotificationEventCallbackDefinition notificationEventCallbackDefinition, IEmailTrackingRepository emailTrackingRepository)
        {
            //thrown if anything fails
            var alias = notificationEventCallbackDefinition.CallbackAqn;
            // The callback arguments are stored as JSON text next to the callback alias.
            var callbackParameters = JsonConvert.SerializeObject(notificationEventCallbackDefinition.CallbackArgs);
            var subject = email.Subject;
            var htmlMessage = email.HtmlContent;
            var raw = email.PlainTextContent;
            var emailAddress = email.To[0];

            // Subject and plain text are shortened by CreateExtract. The full raw provider request
            // and the first recipient's name and address are stored as given.
            emailTrackingRepository.CreateEmailTracking(emailTrackingUid, alias, callbackParameters,
                CreateExtract(subject), CreateExtract(raw), requestContent, emailAddress.Name, emailAddress.Email);
        }

        /// <summary>
        /// Example: a 60-character subject becomes its first 45 characters plus " ...", 49
        /// characters in all. Text of 50 characters or fewer comes back unchanged, as do null and
        /// empty.
        /// </summary>
        static string CreateExtract(string original)
        {
            if (string.IsNullOrEmpty(original))
            {
                return original;
            }

            if (original.Length > 50)
            {
                return original.Substring(0, 45) + " ...";
            }
            else
            {
                return original;
            }
        }

        bool IsBlocked()
        {
            return _emailBlockingService.IsEmailBlocked();
        }

        //Cache the license query to avoid the overhead of making web call multiple times within a request.
        LicenseQueryResponse ReadLicense()
        {
            // A null response from the license service is not cached, so the service is asked
            // again on the next call.
            if (_licenseQueryResponseCache != null)
            {
                return _licenseQueryResponseCache;
            }

            _licenseQueryResponseCache = _registrationCustomerLicenseService.ReadLicense("EMAILNOTIFICATION");

            return _licenseQueryResponseCache;
        }

        /// <summary>
        /// The site can be missing new unsubscribe groups.
        /// As unsubscribe groups were the first thing configuured in the Email Provider
        /// this is the first attempt to get Unsubscribe groups to Flux.
        /// </summary>
        bool ActivateEmailProviderUnsubscribeGroups(WorkflowLog workflowLog)
        {
            var method = WorkflowLog.Create("ActivateEmailProviderUnsubscribeGroups", workflowLog);

            // Gating on IsLicensed builds the full configuration. That also reads the reactivation
            // parameter, the blocked state and the provider metadata, plus setup and activation
            // when licensed.
            if (!GetEmailProviderConfiguration().IsLicensed)
            {
                NotificationLogger.Current.Info("EmailService.ActivateEmailProviderUnsubscribeGroups skipping IsLicensed: false");
                method.Add("EmailService.ActivateEmailProviderUnsubscribeGroups skipping IsLicensed: false", true);
                // Returning false while unlicensed makes Activate stop at this step.
                return false;
            }

            NotificationLogger.Current.Info("EmailService.ActivateEmailProviderUnsubscribeGroups IsLicensed: true");
            method.Add("EmailService.ActivateEmailProviderUnsubscribeGroups IsLicensed: true", true);
            return _emailUnsubscribeGroupService.ActivateEmailProviderUnsubscribeGroups(method);
        }

        /// <summary>
        /// The site can be missing new email provider events.
        /// As unsubscribe groups were the first thing configuured in the Email Provider
        /// this is the first attempt to get Email provider events to Flux.
        /// </summary>
        bool ActivateEmailProviderEvents(WorkflowLog workflowLog)
        {
            var method = WorkflowLog.Create("ActivateEmailProviderEvents", workflowLog);

            if (!GetEmailProviderConfiguration().IsLicensed)
            {
                NotificationLogger.Current.Info("EmailService.ActivateEmailProviderEvents skipping IsLicensed: false");
                method.Add("EmailService.ActivateEmailProviderEvents skipping IsLicensed: false", true);
                // Returning false while unlicensed stops Activate before unsubscribe groups are
                // attempted.
                return false;
            }

            NotificationLogger.Current.Info("EmailService.ActivateEmailProviderEvents IsLicensed: true");
            method.Add("EmailService.ActivateEmailProviderEvents IsLicensed: true", true);
            var response = _emailEventService.ActivateEmailProviderEvents(method);
            // The boolean outcome is logged in the workflow before it is returned.
            method.Add($"ActivateEmailProviderEvents: {response}", true);

            return response;
        }

        /// <summary>
        /// Any exception from mailbox creation is written to the workflow log and reported as
        /// false. True means only that CreateMailboxes returned without throwing.
        /// </summary>
        bool CreateMailboxes(Guid integrationPartnerUid, bool testMode, WorkflowLog workflowLog)
        {
            NotificationLogger.Current.Info($"EmailService.CreateMailboxes: {integrationPartnerUid} {testMode}");
            var success = false;
            var method = WorkflowLog.Create("CreateMailboxes", workflowLog);
            method.Add($"IntegrationPartnerUid: {integrationPartnerUid}", true);
            method.Add($"TestMode: {testMode}", true);
            try
            {
                var args = new cyviRix.FrameworkBO.Services.IntegrationPartner.CreateMailboxArgs
                {
                    IntegrationPartnerUid = integrationPartnerUid,
                    TestMode = testMode,
                    WorkflowLog = method,
                };

                _integrationPartnerService.CreateMailboxes(args);

                method.Add("Completed", true);
                success = true;
            }
            catch (Exception exception)
            {
                method.Add("Exception: " + exception.Message, true);
            }

            return success;
        }

        bool IsReActivationRequired()
        { 
            // A missing parameter row or a null value both count as not required; only an explicit
            // true returns true.
            var pmParameterDto = _productParameterRepository.Read(SystemGuid.ProductParmeterSendGridReActivateRequired);

            if (pmParameterDto == null)
                return false;

            bool? enabled = pmParameterDto.BoolValue;
            if (enabled == null)
                return false;

            return enabled == true;
        }
    }
}

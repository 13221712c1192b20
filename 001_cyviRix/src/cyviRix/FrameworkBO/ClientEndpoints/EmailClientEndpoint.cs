/*
 * Exposes email operations as a WCF service by passing each call to an injected email service,
 * repository or provider helper, returning their results mostly unchanged. A status change request
 * is first applied locally and then mirrored to the provider's suppression lists through the
 * stored unsubscribe groups. Block status can be read either from the local block-status service
 * or from the suppression service. A provider read runs the setup check first and throws when the
 * provider is not set up. The explicit interface members adapt return types and the enum for
 * interface callers, and Deactivate does nothing and answers false.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.CustomAttributes;
using System.IO;
using System.Xml.Serialization;
using System.ServiceModel;
using cyviRix.FrameworkBO.Util.SMSServices;
using cyviRix.FrameworkBO.Repositories.Models;
using System.IO.Ports;
using FrameworkBO.MobileNeo;
using System.IO.Pipes;
using System.Dynamic;
using System.Linq;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using IEmailStatusChangeService = cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailStatusChangeService;
using IEmailTrackingAndResponseDetailService = cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailTrackingAndResponseDetailService;
using IEmailStatusBlockService = cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailStatusBlockService;
using IEmailSuppressionService = cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailSuppressionService;
using IEmailProviderSyncService = cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailProviderSyncService;
using ISendGridSuppressionService = cyviRix.FrameworkBO.Services.Email.Interfaces.ISendGridSuppressionService;

namespace cyviRix.FrameworkBO.ClientEndpoints
{
    /// <summary>
    /// PerSession gives each client session its own endpoint instance.
    /// IncludeExceptionDetailInFaults sends exception details back to callers inside faults.
    /// AddressFilterMode.Any accepts messages addressed to any endpoint address.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.PerSession, AddressFilterMode = AddressFilterMode.Any)]
    [CustomInstanceCreator(typeof(Util.DependencyResolver.DependencyInjectionCreator))]
    public class EmailClientEndpoint : Interfaces.ClientEndpoints.IEmailClientEndpoint
    {
        /// <summary>
        /// Selects the store that ReadBlockStatusAll reads from. The explicit interface member
        /// converts the interface's own enum to this one by numeric value, so reordering these
        /// members changes which source an interface caller gets.
        /// </summary>
        public enum BlockStatusSourceEnum
        {
            Local,
            Provider
        }

        private readonly IEmailService emailService;
        private readonly IEmailStatusRepository emailStatusRepository;
        private readonly IEmailStatusChangeService emailStatusChangeService;
        private readonly IEmailTrackingAndResponseDetailService emailTrackingAndResponseDetailService;
        private readonly IEmailTrackingRepository emailTrackingRepository;
        private readonly IEmailStatusBlockService emailStatusBlockService;
        private readonly IEmailSuppressionService emailSuppressionService;
        private readonly IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository;
        private readonly cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailProviderService emailProviderService;
        private readonly ISendGridSuppressionService sendGridSuppressionService;
        private readonly IEmailProviderSyncService emailProviderSyncService;

        /// <summary>
        /// Each dependency is stored as given, with no null check. A missing service only shows up
        /// as a NullReferenceException when a method first uses it.
        /// </summary>
        public EmailClientEndpoint(IEmailService emailService, IEmailStatusRepository emailStatusRepository, IEmailStatusChangeService emailStatusChangeService, IEmailTrackingAndResponseDetailService emailTrackingAndResponseDetailService, IEmailTrackingRepository emailTrackingRepository, IEmailStatusBlockService emailStatusBlockService, IEmailSuppressionService emailSuppressionService, IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository, cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailProviderService emailProviderService, ISendGridSuppressionService sendGridSuppressionService, IEmailProviderSyncService emailProviderSyncService)
        {
            this.emailService = emailService;
            this.emailStatusRepository = emailStatusRepository;
            this.emailStatusChangeService = emailStatusChangeService;
            this.emailTrackingAndResponseDetailService = emailTrackingAndResponseDetailService;
            this.emailTrackingRepository = emailTrackingRepository;
            this.emailStatusBlockService = emailStatusBlockService;
            this.emailSuppressionService = emailSuppressionService;
            this.emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
            this.emailProviderService = emailProviderService;
            this.sendGridSuppressionService = sendGridSuppressionService;
            this.emailProviderSyncService = emailProviderSyncService;
        }

        /// <summary>
        /// Goes straight to the email service's send with the callback definition and does no setup
        /// check of its own.
        /// </summary>
        public EmailSendResponse SendTestEmailOnly(Email email, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            return emailService.Send(email, notificationEventCallbackDefinition);
        }

        public IEnumerable<EmailStatusDto> ReadEmailStatusList(string emailAddressFilter)
        {
            var results = emailStatusRepository.ReadEmailStatusList(emailAddressFilter);
            return results;
        }

        /// <summary>
        /// The local change is processed first and the provider is updated second. If Process
        /// throws, the provider is never touched. If the sync throws after Process succeeded, the
        /// local change stays in place but the caller still sees the exception.
        /// </summary>
        public void ProcessEmailStatusChangeRequest(EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid)
        {
            emailStatusChangeService.Process(emailStatusChangeRequest, modifiedByUid);
            SyncSuppressionsToEmailProvider(emailStatusChangeRequest);
        }

        public EmailTrackingAndResponseDetail ReadEmailTrackingAndResponseDetail(Guid emailTrackingUid)
        {
            var results = emailTrackingAndResponseDetailService.Read(emailTrackingUid);
            return results;
        }

        public EmailTrackingDto ReadEmailTrackingLastRecord(string emailAddress)
        {
            var results = emailTrackingRepository.ReadEmailTrackingLastRecord(emailAddress);
            return results;
        }

        /// <summary>
        /// Returns whatever the block-status service's ReadBlockStatus gives for the address. This
        /// method makes no separate provider call of its own.
        /// </summary>
        public EmailBlockStatus GetEmailBlockStatusWithProviderRefresh(string emailAddress)
        {
            var results = emailStatusBlockService.ReadBlockStatus(emailAddress);
            return results;
        }

        public bool GetIsProviderConnectionAvailable()
        {
            var results = emailService.GetIsProviderConnectionAvailable();
            return results;
        }

        public EmailProviderConfiguration GetEmailProviderConfiguration()
        {
            var results = emailService.GetEmailProviderConfiguration();
            return results;
        }

        /// <summary>
        /// Provider reads are guarded by Validate(true), so an unconfigured provider raises
        /// EmailServiceNotSetupException instead of returning data. Local, and any other value
        /// including an out-of-range cast, falls through to the local block-status service.
        /// </summary>
        public Dictionary<string, EmailBlockStatus> ReadBlockStatusAll(BlockStatusSourceEnum source)
        {
            if (source == BlockStatusSourceEnum.Provider)
            {
                Validate(true);
                return emailSuppressionService.ReadBlockStatusAll();
            }

            return emailStatusBlockService.ReadBlockStatusAll();
        }

        /// <summary>
        /// Returns true whenever the sync call returns, so failures reach the caller only as
        /// exceptions. A null override is passed on as is.
        /// </summary>
        public bool SyncSendGridProvider(Dictionary<string, EmailBlockStatus> providerBlocksOverride)
        {
            emailProviderSyncService.SyncSendGridProvider(providerBlocksOverride);
            return true;
        }

        public bool Activate(Guid integrationPartnerUid, bool testMode)
        {
            return emailService.Activate(integrationPartnerUid, testMode);
        }

        /// <summary>
        /// The partner uid and testMode are ignored, and no service is called.
        /// </summary>
        public bool Deactivate(Guid integrationPartnerUid, bool testMode)
        {
            // For replicated systems, deactivation can create more harm than good because it removes the ability to process
            // email status changes which could lead mixed up unsubscribe status to appear.
            return false;
        }

        /// <summary>
        /// The interface form returns a bool. It is true only after both the local processing and
        /// the provider sync have finished, and any exception from either step propagates instead
        /// of turning into false.
        /// </summary>
        bool Interfaces.ClientEndpoints.IEmailClientEndpoint.ProcessEmailStatusChangeRequest(EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid)
        {
            ProcessEmailStatusChangeRequest(emailStatusChangeRequest, modifiedByUid);
            return true;
        }

        /// <summary>
        /// The numeric cast maps the interface enum onto BlockStatusSourceEnum, so both enums must
        /// keep the same value order.
        /// </summary>
        Dictionary<string, EmailBlockStatus> Interfaces.ClientEndpoints.IEmailClientEndpoint.ReadBlockStatusAll(Interfaces.ClientEndpoints.BlockStatusSourceEnum source)
        {
            return ReadBlockStatusAll((BlockStatusSourceEnum)source);
        }

        /// <summary>
        /// The unsubscribe groups stored locally, by the send group each stands for.
        /// </summary>
        public Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> UnsubscribeGroups()
        {
            return emailUnsubscribeGroupRepository.ReadList();
        }

        /// <summary>
        /// Clears the provider's stored blocked flag; false when it was not set.
        /// </summary>
        public bool ResetIsBlocked()
        {
            return emailService.ResetIsBlocked();
        }

        /// <summary>
        /// Both groups are looked up on every call, whatever the status. The default group belongs
        /// to NotificationSendGroup.Undefined, and the event group belongs to the request's send
        /// group. Plain Unsubscribe or Resubscribe acts on the default group, while the Group_
        /// variants act on the event group. For example, Group_Unsubscribe for a request in send
        /// group X calls Create(address, group of X). Any other status makes no provider call.
        /// </summary>
        private void SyncSuppressionsToEmailProvider(EmailStatusChangeRequest emailStatusChangeRequest)
        {
            var defaultGroup = emailUnsubscribeGroupRepository.ReadByNotificationSendGroup(Services.Notifications.Models.NotificationSendGroup.Undefined);
            var eventGroup = emailUnsubscribeGroupRepository.ReadByNotificationSendGroup(emailStatusChangeRequest.NotificationSendGroup);

            switch (emailStatusChangeRequest.Status)
            {
                case EmailStatusEnum.Unsubscribe:
                    sendGridSuppressionService.Create(emailStatusChangeRequest.EmailAddress, defaultGroup);
                    break;
                case EmailStatusEnum.Resubscribe:
                    sendGridSuppressionService.Delete(emailStatusChangeRequest.EmailAddress, defaultGroup);
                    break;
                case EmailStatusEnum.Group_Unsubscribe:
                    sendGridSuppressionService.Create(emailStatusChangeRequest.EmailAddress, eventGroup);
                    break;
                case EmailStatusEnum.Group_Resubscribe:
                    sendGridSuppressionService.Delete(emailStatusChangeRequest.EmailAddress, eventGroup);
                    break;
            }
        }

        /// <summary>
        /// Returns the provider's setup flag. With true passed in, a false flag becomes an
        /// EmailServiceNotSetupException, so in that case the return is reached only when the
        /// provider is set up.
        /// </summary>
        private bool Validate(bool throwEmailExceptionWhenFalse)
        {
            var results = emailProviderService.GetIsSetup();
            if (results == false && throwEmailExceptionWhenFalse)
            {
                throw new EmailServiceNotSetupException("Failed IsSetup Check");
            }
            return results;
        }
    }
}

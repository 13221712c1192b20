/*
 * Turns parameter lists into notification request objects and passes each request to one of two
 * injected providers: one for patients and one for account responsible parties. The class keeps no
 * state besides those providers, and each method returns the provider's NotificationStatus
 * unchanged.
 */
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Framework.Types;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Notifications
{
    public class ServerNotificationSendingService : INotificationSendingProvider
    {
        private readonly ISendPatientNotificationProvider sendPatientNotificationProvider;
        private readonly ISendResponsiblePartyNotificationProvider sendResponsiblePartyNotificationProvider;

        public ServerNotificationSendingService(
            ISendPatientNotificationProvider sendPatientNotificationProvider,
            ISendResponsiblePartyNotificationProvider sendResponsiblePartyNotificationProvider)
        {
            this.sendPatientNotificationProvider = sendPatientNotificationProvider;
            this.sendResponsiblePartyNotificationProvider = sendResponsiblePartyNotificationProvider;
        }

        /// <summary>
        /// Copies the arguments into a patient request; by default email is sent when configured
        /// and SMS is not.
        /// </summary>
        public NotificationStatus SendPatientNotification(System.Guid patientUid, System.Guid formattingTemplateId, System.Guid sendingPrmUserUid,
            NotificationSendGroup sendGroup, string emailSubject, bool sendEmailIfConfigured = true, bool sendSmsIfConfigured = false,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition = null)
        {
            var request = new SendPatientNotificationRequest
            {
                EmailSubject = emailSubject,
                FormattingTemplateId = formattingTemplateId,
                PatientUid = patientUid,
                SendEmailIfConfigured = sendEmailIfConfigured,
                SendGroup = sendGroup,
                SendingPrmUserUid = sendingPrmUserUid,
                SendSmsIfConfigured = sendSmsIfConfigured
            };

            // The callback is assigned only when supplied, so a null argument leaves the request's
            // own default in place.
            if (notificationEventCallbackDefinition != null)
            {
                request.NotificationEventCallbackDefinition = notificationEventCallbackDefinition;
            }

            return sendPatientNotificationProvider.Send(request);
        }

        /// <summary>
        /// Same shape as the patient method, plus optional instance uids that are forwarded to the
        /// responsible-party request.
        /// </summary>
        public NotificationStatus SendResponsiblePartyNotification(System.Guid accountResponsiblePartyUid, System.Guid formattingTemplateId,
            System.Guid sendingPrmUserUid,
            NotificationSendGroup sendGroup, string emailSubject, bool sendEmailIfConfigured = true, bool sendSmsIfConfigured = false,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition = null,
            List<SerializeableInstanceUidWithObjectType> instanceUids = null)
        {
            var request = new SendResponsiblePartyNotificationRequest
            {
                AccountResponsiblePartyUid = accountResponsiblePartyUid,
                EmailSubject = emailSubject,
                FormattingTemplateId = formattingTemplateId,
                SendEmailIfConfigured = sendEmailIfConfigured,
                SendGroup = sendGroup,
                SendingPrmUserUid = sendingPrmUserUid,
                SendSmsIfConfigured = sendSmsIfConfigured,
            };

            if (notificationEventCallbackDefinition != null)
            {
                request.NotificationEventCallbackDefinition = notificationEventCallbackDefinition;
            }

            // As with the callback, a null list leaves the request's default InstanceUids
            // untouched.
            if (instanceUids != null)
            {
                request.InstanceUids = instanceUids;
            }

            // No exception handling here, so any exception from the provider propagates to the
            // caller.
            return sendResponsiblePartyNotificationProvider.Send(request);
        }
    }
}

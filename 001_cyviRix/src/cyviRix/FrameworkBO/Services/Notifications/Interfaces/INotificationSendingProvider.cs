/*
 * Declares sending one notification to a patient or to an account responsible party, naming the
 * template by Guid, the sending user, the send group and an email subject. Here email defaults to
 * true and SMS to false, unlike the request creators, where both default to true. The callback
 * definition defaults to null, and only the responsible-party call also accepts instance uids.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationSendingProvider
    {
        NotificationStatus SendPatientNotification(
            Guid patientUid,
            Guid formattingTemplateId,
            Guid sendingPrmUserUid,
            NotificationSendGroup sendGroup,
            string emailSubject,
            bool sendEmailIfConfigured = true,
            bool sendSmsIfConfigured = false,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition = null);

        NotificationStatus SendResponsiblePartyNotification(
            Guid accountResponsiblePartyUid,
            Guid formattingTemplateId,
            Guid sendingPrmUserUid,
            NotificationSendGroup sendGroup,
            string emailSubject,
            bool sendEmailIfConfigured = true,
            bool sendSmsIfConfigured = false,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition = null,
            System.Collections.Generic.List<cyviRix.Framework.Types.SerializeableInstanceUidWithObjectType> instanceUids = null);
    }
}

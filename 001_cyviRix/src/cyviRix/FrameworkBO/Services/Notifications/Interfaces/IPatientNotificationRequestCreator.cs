/*
 * Declares building a NotificationRequest for a patient from a formatting template, the sending
 * user, a send group and a callback definition. Email and SMS both default to true, and
 * emailSubject defaults to null. Unlike the responsible-party creator, it takes no instance uids.
 */
using System;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface IPatientNotificationRequestCreator
    {
        NotificationRequest CreateRequest(
            Guid patientUid,
            FormattingTemplateIdentifier formattingTemplateId,
            Guid sendingPrmUserUid,
            NotificationSendGroup sendGroup,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition,
            bool sendEmailIfConfigured = true,
            bool sendSmsIfConfigured = true,
            string emailSubject = null
            );
    }
}

/*
 * Declares building a NotificationRequest for an account responsible party from a formatting
 * template, the sending user, a send group and a callback definition. Email and SMS both default
 * to true, and emailSubject defaults to null. instanceUids optionally carries serializable
 * instance uids with their object types.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface IAccountResponsiblePartyNotificationRequestCreator
    {
        NotificationRequest CreateRequest(
            Guid accountResponsiblePartyUid,
            FormattingTemplateIdentifier formattingTemplateId,
            Guid sendingPrmUserUid,
            NotificationSendGroup sendGroup,
            NotificationEventCallbackDefinition notificationEventCallbackDefinition,
            bool sendEmailIfConfigured = true,
            bool sendSmsIfConfigiured = true,
            string emailSubject = null,
            List<SerializeableInstanceUidWithObjectType> instanceUids = null
            );


    }
}

using System;
using System.Collections.Generic;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    /// <summary>
    /// CreateRequest as the statement notification sender of BatchProcessServiceFactory names its arguments: the message
    /// type description is the subject the notification goes out under, the notification transactions the objects its
    /// templates are formatted with.
    /// </summary>
    public static class AccountResponsiblePartyNotificationRequestCreatorExtensions
    {
        public static NotificationRequest CreateRequest(this IAccountResponsiblePartyNotificationRequestCreator creator, Guid accountResponsiblePartyUid, FormattingTemplateIdentifier formattingTemplateId, Guid sendingPrmUserUid, NotificationSendGroup sendGroup, NotificationEventCallbackDefinition notificationEventCallbackDefinition, bool sendEmailIfConfigured, bool sendSmsIfConfigiured, string messageTypeDescription, List<SerializeableInstanceUidWithObjectType> notificationTransactions)
        {
            return creator.CreateRequest(accountResponsiblePartyUid, formattingTemplateId, sendingPrmUserUid, sendGroup, notificationEventCallbackDefinition, sendEmailIfConfigured, sendSmsIfConfigiured, messageTypeDescription, notificationTransactions);
        }
    }
}

/*
 * Activates the email provider's unsubscribe groups, taking a WorkflowLog that has no default
 * here. It reads them back as a dictionary from each NotificationSendGroup to its
 * EmailUnsubscribeGroupDto.
 */
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using System.Collections.Generic;

namespace FrameworkBO.Server.Email
{
    public interface IEmailUnsubscribeGroupService
    {
        bool ActivateEmailProviderUnsubscribeGroups(WorkflowLog workflowLog);
    
        Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> ReadList();
    }

}

/*
 * Translates a NotificationSendGroup into its integer unsubscribe reference id. It also builds a
 * list of reference ids from one group together with a supplied list of groups used for
 * management.
 */
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using FrameworkBO.Server.Email.Providers.SendGrid.Models;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using System.Collections.Generic;

namespace FrameworkBO.Server.Email.Interfaces
{
    public interface IEmailUnsubscribeGroupReferenceIdMapper
    {
        int GetReferenceId(NotificationSendGroup notificationSendGroup);
        List<int> GetListOfUnubscribeGroupReferenceIds(NotificationSendGroup notificationSendGroup, List<NotificationSendGroup> notificationSendGroupForManagement);
    }
}

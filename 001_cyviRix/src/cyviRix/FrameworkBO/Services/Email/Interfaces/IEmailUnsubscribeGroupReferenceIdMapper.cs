/*
 * Maps notification send groups to unsubscribe group reference ids, either one at a time or as a
 * list built from one group plus the groups under management.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces
{
    public interface IEmailUnsubscribeGroupReferenceIdMapper
    {
        int GetReferenceId(NotificationSendGroup notificationSendGroup);

        List<int> GetListOfUnubscribeGroupReferenceIds(
            NotificationSendGroup notificationSendGroup, 
            List<NotificationSendGroup> notificationSendGroupForManagement);
    }
}

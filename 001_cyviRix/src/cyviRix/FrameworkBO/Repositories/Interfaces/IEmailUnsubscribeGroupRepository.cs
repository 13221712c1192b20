/*
 * Declares storage of email unsubscribe groups, each created with a NotificationSendGroup and a
 * string reference id. Groups can be read by UID, by reference id or by send group, listed as a
 * dictionary keyed by send group, and have their reference id set by UID.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IEmailUnsubscribeGroupRepository
    {
        EmailUnsubscribeGroupDto Create(Guid emailUnsubscribeGroupUid, string name, string description, NotificationSendGroup notificationSendGroup, string referenceId);

        EmailUnsubscribeGroupDto Read(Guid emailUnsubscribeGroupUid);

        EmailUnsubscribeGroupDto ReadByReferenceId(string referenceId);

        EmailUnsubscribeGroupDto ReadByNotificationSendGroup(NotificationSendGroup notificationSendGroup);

        Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> ReadList();

        void SetReferenceId(Guid emailUnsubscribeGroupUid, string referenceId);
    }
}

/*
 * Declares storage of outbound notification messages by transmission UID. A message can be read,
 * set, or created from an OutboundNotificationMessage, and creation returns a
 * NotificationSendResult.
 */
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface INotificationsTransmissionOutboundRepository : IRepositoryBase
    {
        OutboundNotificationMessage GetNotificationMessage(Guid transmissionOutboundUid);

        void SetNotificationMessage(Guid transmissionOutboundUid, OutboundNotificationMessage onm);

        NotificationSendResult Create(OutboundNotificationMessage onm);
    }
}

/*
 * Declares a sender that reports which base entity type it addresses and sends a
 * NotificationRequest, returning its status.
 */
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationSender
    {
        PrmEntityBaseIdentifierType RecipientBaseType { get; }

        NotificationStatus SendNotification(NotificationRequest request);
    }
}

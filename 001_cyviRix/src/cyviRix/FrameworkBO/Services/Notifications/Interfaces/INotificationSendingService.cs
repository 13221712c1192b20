/*
 * Declares sending an already built NotificationRequest and returning its NotificationStatus.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationSendingService
    {
        NotificationStatus SendNotification(NotificationRequest request);
    }
}

/*
 * Declares sending an OutboundNotificationMessage; nothing is returned to the caller.
 */
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface IOutboundNotificationSenderService
    {
        void SendNotification(OutboundNotificationMessage onm);
    }
}

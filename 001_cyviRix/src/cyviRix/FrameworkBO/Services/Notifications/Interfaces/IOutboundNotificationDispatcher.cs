/*
 * Declares handing an OutboundNotificationMessage on for sending, with no result returned.
 */
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface IOutboundNotificationDispatcher
    {
        void SendNotification(OutboundNotificationMessage onm);
    }
}

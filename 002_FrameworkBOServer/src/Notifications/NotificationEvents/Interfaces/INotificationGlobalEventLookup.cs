/*
 * Declares getting a global event callback handler instance for a send group.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEvents.Interfaces
{
    public interface INotificationGlobalEventLookup
    {
        INotificationGlobalEventCallbackHandler GetInstance(NotificationSendGroup sendGroup);
    }
}

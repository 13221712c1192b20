/*
 * Declares choosing the global email callback handler for a send group.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEvents.Interfaces
{
    public interface INotificationGlobalEventCallbackLookup
    {
        INotificationGlobalEventCallbackHandler 
            GetGlobalEmailCallbackHandler(NotificationSendGroup sendGroup);
    }
}

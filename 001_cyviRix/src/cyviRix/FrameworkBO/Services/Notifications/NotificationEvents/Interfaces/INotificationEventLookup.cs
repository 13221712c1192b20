/*
 * Resolves a NotificationEventCallbackDefinition to the INotificationEventCallbackHandler whose
 * outcome methods are called for it.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces
{
    public interface INotificationEventLookup
    {
        INotificationEventCallbackHandler GetHandler(NotificationEventCallbackDefinition eventCallbackDefintion);
    }
}

/*
 * Declares resolving a callback definition to the INotificationEventCallbackHandler that should
 * process the event.
 */
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEvents.Interfaces
{
    public interface INotificationEventLookup
    {
        INotificationEventCallbackHandler GetHandler(NotificationEventCallbackDefinition eventCallbackDefintion);
    }
}

/*
 * Declares one operation, Dispatch, which takes a callback definition together with the event's
 * dispatch arguments; the global dispatch takes no definition.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces
{
    public interface INotificationEventDispatch
    {
        void Dispatch(NotificationEventCallbackDefinition eventCallbackDefintion, NotificationEventDispatchArgs dispatchArgs);
    }
}

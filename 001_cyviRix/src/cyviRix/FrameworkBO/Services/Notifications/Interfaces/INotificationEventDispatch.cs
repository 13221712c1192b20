/*
 * Declares dispatching event args to the handler described by the given
 * NotificationEventCallbackDefinition.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationEventDispatch
    {
        void Dispatch(NotificationEventCallbackDefinition eventCallbackDefintion,
            NotificationEventDispatchArgs dispatchArgs);
    }
}

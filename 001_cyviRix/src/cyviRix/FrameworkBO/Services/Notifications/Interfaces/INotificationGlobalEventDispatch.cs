/*
 * Declares dispatching event args without any callback definition, unlike
 * INotificationEventDispatch.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationGlobalEventDispatch
    {
        void Dispatch(NotificationEventDispatchArgs dispatchArgs);
    }
}

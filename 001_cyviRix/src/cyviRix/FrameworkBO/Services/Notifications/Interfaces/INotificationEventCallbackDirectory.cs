/*
 * Returns the Aqn string for a given NotificationSendGroup.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationEventCallbackDirectory
    {
        string GetAqn(NotificationSendGroup sendGroup);
    }
}

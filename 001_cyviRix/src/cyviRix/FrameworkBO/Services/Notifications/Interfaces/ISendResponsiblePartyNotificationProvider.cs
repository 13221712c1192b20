/*
 * Declares sending a responsible party notification described by a single request object and
 * returning its status.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface ISendResponsiblePartyNotificationProvider
    {
        NotificationStatus Send(SendResponsiblePartyNotificationRequest request);
    }
}

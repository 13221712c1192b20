/*
 * Declares sending a patient notification described by a single request object and returning its
 * status.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface ISendPatientNotificationProvider
    {
        NotificationStatus Send(SendPatientNotificationRequest request);
    }
}

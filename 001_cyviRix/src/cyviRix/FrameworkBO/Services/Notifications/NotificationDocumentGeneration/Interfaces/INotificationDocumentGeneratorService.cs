/*
 * Generates a notification document as a string from a notification request.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces
{
    public interface INotificationDocumentGeneratorService
    {
        string Generate(NotificationRequest notificationRequest);
    }
}

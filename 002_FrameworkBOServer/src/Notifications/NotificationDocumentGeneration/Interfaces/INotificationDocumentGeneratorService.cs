/*
 * Declares generating a string document from a notification request, with no format argument.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces
{
    public interface INotificationDocumentGeneratorService
    {
        string Generate(NotificationRequest notificationRequest);
    }
}

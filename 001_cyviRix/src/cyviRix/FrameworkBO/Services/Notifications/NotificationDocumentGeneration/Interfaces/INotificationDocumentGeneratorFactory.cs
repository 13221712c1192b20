/*
 * Picks the notification document generator service for a documentation type such as text or html.
 */
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces
{
    public interface INotificationDocumentGeneratorFactory
    {
        INotificationDocumentGeneratorService GetDocumentGenerator(
            NotificationDocumentationType notificationDocumentationType);
    }
}

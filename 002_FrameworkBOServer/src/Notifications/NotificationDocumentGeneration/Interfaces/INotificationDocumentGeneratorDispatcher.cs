/*
 * Declares generating a notification document as a string for a request. The output is chosen by
 * NotificationDocumentationType, which is Undefined, Text or Html.
 */
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces
{
    public interface INotificationDocumentGeneratorDispatcher
    {
        string Generate(NotificationDocumentationType notificationDocumentationType, NotificationRequest request);
    }
}

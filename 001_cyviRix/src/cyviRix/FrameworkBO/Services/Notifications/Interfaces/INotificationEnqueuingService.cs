/*
 * Declares enqueuing of one email or one SMS notification, each returning a
 * NotificationSendResult.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationEnqueuingService
    {
        NotificationSendResult SendEmail(EmailNotification emailNotification);
        NotificationSendResult SendSmsMessage(SmsMessageNotification smsMessageNotification);
    }
}

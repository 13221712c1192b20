/*
 * Declares two enqueue operations, one for email and one for SMS notifications. Each reports a
 * NotificationSendResult.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEnqueuing.BusinessLogic
{
    public interface IOutboundNotificationCreator
    {
        NotificationSendResult EnqueueOutboundEmail(EmailNotification emailNotification);

        NotificationSendResult EnqueueOutboundSmsMessage(SmsMessageNotification smsMessageNotification);
    }
}

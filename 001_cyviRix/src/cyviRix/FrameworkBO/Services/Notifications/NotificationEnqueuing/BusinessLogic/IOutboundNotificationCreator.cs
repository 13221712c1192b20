/*
 * Queues outbound email and SMS notifications, returning a send result for each enqueue call.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEnqueuing.BusinessLogic
{
    public interface IOutboundNotificationCreator
    {
        NotificationSendResult EnqueueOutboundEmail(EmailNotification emailNotification);

        NotificationSendResult EnqueueOutboundSmsMessage(SmsMessageNotification smsMessageNotification);
    }
}

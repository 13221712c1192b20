/*
 * Declares a handler for notification lifecycle events. Send success and send failure carry
 * details plus an optional summary. Every later event carries a processedTime, and drop and bounce
 * also carry a reason. Each event takes the affected recipients.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEvents.Interfaces
{
    public interface INotificationGlobalEventCallbackHandler
    {
        /// <summary>
        /// Names the send group this handler serves, which is what the lookups use to pick a
        /// handler for each group.
        /// </summary>
        NotificationSendGroup SendGroup { get; }

        /// <summary>
        /// When callers omit summary, both Sent and SendFailure fall back to a fixed text.
        /// </summary>
        void Sent(NotificationRecipients recipients, string details, string summary = "Notification sent");
        void SendFailure(NotificationRecipients recipients, string details, string summary = "Notification Send Failure");

        /// <summary>
        /// Unlike the send outcomes, these events take a timestamp instead of free-text details.
        /// </summary>
        void Processed(NotificationRecipients recipients, DateTime processedTime);

        void Delivered(NotificationRecipients recipients, DateTime processedTime);

        /// <summary>
        /// Dropped and Bounced are the only timestamped events that also take a reason.
        /// </summary>
        void Dropped(NotificationRecipients recipients, DateTime processedTime, string reason);

        void Bounced(NotificationRecipients recipients, DateTime processedTime, string reason);

        void Unsubscribed(NotificationRecipients recipients, DateTime processedTime);
        void GroupResubscribe(NotificationRecipients recipients, DateTime processedTime);
        void GroupUnsubscribe(NotificationRecipients recipients, DateTime processedTime);

        void SpamReport(NotificationRecipients recipients, DateTime processedTime);
    }
}

/*
 * Declares callbacks for a sent notification: the send succeeding or failing, and later events
 * such as processing, delivery, drop, bounce, spam report and subscription changes. Each callback
 * receives the same NotificationEventCallbackArgs and NotificationRecipients. Time-stamped events
 * add a DateTime, drops and bounces add a reason, and group subscription changes add the
 * NotificationSendGroup.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface INotificationEventCallbackHandler
    {
        /// <summary>
        /// summary has a default text, so callers need only supply details.
        /// </summary>
        void Sent(NotificationEventCallbackArgs callbackArgs,
            NotificationRecipients recipients,
            string details,
            string summary = "Notification sent");

        void SendFailure(NotificationEventCallbackArgs callbackArgs,
            NotificationRecipients recipients,
            string details,
            string summary = "Notification Send Failure");

        void Processed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime);

        void Delivered(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime);

        void Dropped(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime,
            string reason);

        void Bounced(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime,
            string reason);

        void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime);

        void Resubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime);

        void GroupResubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime,
            NotificationSendGroup notificationSendGroup);

        void GroupUnsubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime,
            NotificationSendGroup notificationSendGroup);

        void SpamReport(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,
            DateTime processedTime);

        /// <summary>
        /// Unlike the directory's GetAqn, this takes no send group.
        /// </summary>
        string GetAqn();

        /// <summary>
        /// Lets callers ask the handler through the interface whether it is the null handler.
        /// </summary>
        bool IsNullCallbackHandler { get; }
    }
}

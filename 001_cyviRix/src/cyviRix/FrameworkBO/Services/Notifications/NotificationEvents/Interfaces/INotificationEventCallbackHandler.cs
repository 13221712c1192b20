/*
 * Declares the per-notification callback contract. Each method receives the
 * NotificationEventCallbackArgs for one notification and the affected recipients. There is one
 * method per outcome: sent, send failure, processed, delivered, dropped, bounced, unsubscribe,
 * resubscribe, group changes and spam report. INotificationEventLookup returns an implementation
 * of it for a NotificationEventCallbackDefinition.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces
{
    public interface INotificationEventCallbackHandler
    {
        /// <summary>
        /// Sent and SendFailure carry free-text details and a default summary instead of a
        /// timestamp, while the outcome methods after them take the time the event was processed.
        /// </summary>
        void Sent(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients,  string details,  string summary = "Notification sent");
        void SendFailure(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary = "Notification Send Failure");
        void Processed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime);
        void Delivered(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime);
        void Dropped(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, string reason);
        void Bounced(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, string reason);
        void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime);
        void Resubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime);
        /// <summary>
        /// The group variants add the NotificationSendGroup concerned, unlike Unsubscribed and
        /// Resubscribe, which take no group.
        /// </summary>
        void GroupResubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup);
        void GroupUnsubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup);
        void SpamReport(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime);
        /// <summary>
        /// This is the only member that returns a value; ISMSResponseService methods take a string
        /// parameter with the same Aqn name.
        /// </summary>
        string GetAqn();
    }
}

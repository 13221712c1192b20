/*
 * Defines a do-nothing base for global notification event callbacks: every method has an empty
 * body, and SendGroup reports Undefined. Unlike the application handlers, these callbacks take no
 * callback arguments, and their group methods receive no send group. A subclass overrides the
 * events and the group it serves. The null handler inherits everything unchanged.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.GlobalEvents
{
    public abstract class NotificationGlobalEventCallbackHandlerBase : INotificationGlobalEventCallbackHandler
    {
        /// <summary>
        /// Defaults to Undefined, so a subclass has to override this to tie itself to a real send
        /// group.
        /// </summary>
        public virtual NotificationSendGroup SendGroup => NotificationSendGroup.Undefined;

        /// <summary>
        /// The summary parameters have default texts, so a caller may pass only the recipients and
        /// details.
        /// </summary>
        public virtual void Sent(NotificationRecipients recipients, string details, string summary = "Notification sent")
        {
        }

        public virtual void SendFailure(NotificationRecipients recipients, string details, string summary = "Notification Send Failure")
        {
        }

        public virtual void Processed(NotificationRecipients recipients, DateTime processedTime)
        {
        }

        public virtual void Delivered(NotificationRecipients recipients, DateTime processedTime)
        {
        }

        public virtual void Dropped(NotificationRecipients recipients, DateTime processedTime, string reason)
        {
        }

        public virtual void Bounced(NotificationRecipients recipients, DateTime processedTime, string reason)
        {
        }

        public virtual void Unsubscribed(NotificationRecipients recipients, DateTime processedTime)
        {
        }

        /// <summary>
        /// The group callbacks take no NotificationSendGroup argument; the handler's own SendGroup
        /// property is what identifies the group.
        /// </summary>
        public virtual void GroupResubscribe(NotificationRecipients recipients, DateTime processedTime)
        {
        }

        public virtual void GroupUnsubscribe(NotificationRecipients recipients, DateTime processedTime)
        {
        }

        public virtual void SpamReport(NotificationRecipients recipients, DateTime processedTime)
        {
        }
    }

    /// <summary>
    /// Adds nothing, so every callback is a no-op and SendGroup stays Undefined.
    /// </summary>
    public class NullNotificationGlobalEventCallbackHandler : NotificationGlobalEventCallbackHandlerBase
    {
    }
}

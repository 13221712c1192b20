/*
 * Provides default implementations of the per-email-event callbacks that NotificationEventDispatch
 * invokes on an application handler, so a concrete handler overrides only the events it cares
 * about. Each default writes one info line to the current NotificationLogger and does nothing
 * else. The null handler inherits every no-op and adds only a non-null GetAqn string.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.ApplicationEvents
{
    /// <summary>
    /// Abstract base with a logging-only default for every callback in
    /// INotificationEventCallbackHandler. A subclass that leaves a method alone still gets a trace
    /// line when that event arrives, which makes an unexpected event visible in the notification
    /// log.
    /// </summary>
    public abstract class NotificationEventCallbackHandlerBase : INotificationEventCallbackHandler
    {
        /// <summary>
        /// Sent and SendFailure carry free-text details and a summary instead of a timestamp; the
        /// dispatcher in this document has no status case that routes to either of them.
        /// </summary>
        public virtual void Sent(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Sent: Invoked Remove This trace");
        }

        public virtual void SendFailure(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.SendFailure: Invoked Remove this trace");
        }

        /// <summary>
        /// The timestamp callbacks receive the dispatcher's processedTime, which falls back to
        /// DateTime.Now when the incoming event has none.
        /// </summary>
        public virtual void Processed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Processed: Invoked Remove this trace");
        }

        public virtual void Delivered(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Delivered: Invoked Remove this trace");
        }

        /// <summary>
        /// Dropped and Bounced also receive the reason text that the dispatcher copies from its
        /// dispatch args.
        /// </summary>
        public virtual void Dropped(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, string reason)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Dropped: Invoked Remove this trace");
        }

        public virtual void Bounced(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, string reason)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Bounced: Invoked Remove this trace");
        }

        public virtual void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Unsubscribed: Invoked Remove this trace");
        }

        /// <summary>
        /// The group callbacks receive the NotificationSendGroup the event applies to, so one
        /// handler can tell which send group was left or rejoined.
        /// </summary>
        public virtual void GroupUnsubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.GroupUnsubscribe: Invoked Remove this trace");
        }

        public virtual void GroupResubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.GroupResubscribe: Invoked Remove this trace");
        }

        public virtual void Resubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Resubscribe: Invoked Remove this trace");
        }

        public virtual void SpamReport(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            NotificationLogger.Current.Info("NotificationCallbackHandlerBase.SpamReport: Invoked Remove this trace");
        }

        /// <summary>
        /// The base returns null, so a subclass that needs a non-null identifier string has to
        /// override this.
        /// </summary>
        public virtual string GetAqn()
        {
            return null;
        }
    }

    /// <summary>
    /// Handler whose events only produce the inherited trace lines; it overrides GetAqn alone.
    /// </summary>
    public class NullNotificationEventCallbackHandler : NotificationEventCallbackHandlerBase
    {
        /// <summary>
        /// Returns the handler's namespace-qualified class name, followed by a comma and the
        /// assembly name FrameworkBO.
        /// </summary>
        public override string GetAqn()
        {
            return "cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.ApplicationEvents.NullNotificationEventCallbackHandler, FrameworkBO";
        }
    }
}

/*
 * Serves as the base for notification event callback handlers. By default each event method, such
 * as bounced, delivered, dropped, sent or unsubscribed, only writes an Info line to the
 * notification logger with the event name and the recipients' email addresses, and it does nothing
 * when recipients is null. Subclasses override the events they need to act on. GetAqn and
 * IsNullCallbackHandler give null and false unless overridden. Two protected helpers turn address
 * and phone lists into log text.
 */
using System;
using System.Collections.Generic;

using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.ServerLogging;
using NotificationLogging = cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications
{
    public abstract class NotificationEventCallbackHandlerBase : INotificationEventCallbackHandler
    {
        public virtual void Bounced(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, string reason)
        {
            // A null recipients object returns at once, so EmailAddresses is never read from it
            // and the event leaves no log line. Each event method here repeats this guard.
            if (recipients == null) { return; }
            // The log text is the fixed prefix "NotificationCallbackHandlerBase." plus the event
            // name and the joined addresses. An override that calls base still writes it.
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Bounced " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void Delivered(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Delivered " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void Dropped(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, string reason)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Dropped " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        /// <summary>
        /// The group events also receive the NotificationSendGroup, but the base logs only the
        /// addresses, not the group.
        /// </summary>
        public virtual void GroupResubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.GroupResubscribe " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void GroupUnsubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime, NotificationSendGroup notificationSendGroup)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.GroupUnsubscribe " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void Processed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Processed " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void Resubscribe(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Resubscribe " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        /// <summary>
        /// SendFailure and Sent take details and summary strings instead of a processed time, and
        /// the base ignores them along with callbackArgs.
        /// </summary>
        public virtual void SendFailure(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.SendFailure " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void Sent(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, string details, string summary)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Sent " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void SpamReport(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.SpamReport " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        public virtual void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
        {
            if (recipients == null) { return; }
            NotificationLogging.NotificationLogger.Current.Info("NotificationCallbackHandlerBase.Unsubscribed " + CreateListOfEmailAddresses(recipients.EmailAddresses));
        }

        /// <summary>
        /// Returns null here, while NullNotificationEventCallbackHandler overrides it to return its
        /// fixed type-name-and-assembly string.
        /// </summary>
        public virtual string GetAqn() { return null; }

        /// <summary>
        /// False for every handler built on this base unless overridden, and the null handler is
        /// the one shown that returns true.
        /// </summary>
        public virtual bool IsNullCallbackHandler { get { return false; } }

        protected string CreateListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
        {
            // Formatting is left entirely to ListExtensions.ItemsToString, so the log text for
            // addresses follows that helper's rules.
            return ListExtensions.ItemsToString(emailAddresses);
        } 

        protected string CreateListOfPhoneNumbers(IEnumerable<string> phoneNumbers)
        {
            // A null sequence gives null rather than an empty string. Otherwise items are joined
            // with a comma and space, so ["a", "b"] gives "a, b" and an empty sequence gives "".
            return (null == phoneNumbers) ? null : string.Join(", ", phoneNumbers);
        }
    }
}

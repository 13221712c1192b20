/*
 * Hands email and SMS notifications to an outbound notification creator to be queued, and returns
 * the creator's result unchanged. Each send first prepares the notification logger through the
 * logger setup, unless LoggingEnabled is false. It then calls the creator inside a try block. A
 * failure is logged through NotificationLogger.Current and rethrown to the caller; the log names
 * the recipient's base identifier when the notification and its Details are present.
 */
namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEnqueuing
{
    using System;


    using cyviRix.FrameworkBO.Services.Notifications.Models;
    using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
    using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

    using cyviRix.FrameworkBO.Services.Notifications.NotificationEnqueuing.BusinessLogic;
    using cyviRix.FrameworkBO.Services.Notifications.Interfaces;

    /// <summary>
    /// Service used to Send Notifications
    /// </summary>
    public class NotificationEnqueuingService : INotificationEnqueuingService
    {
        /// <summary>
        /// The Outbound notification creator
        /// </summary>
        private readonly IOutboundNotificationCreator outboundNotificationCreator;
        /// <summary>
        /// Prepares the logger that the send methods write to; it is called at the start of every
        /// send while LoggingEnabled is true.
        /// </summary>
        private readonly INotificationLoggerSetup notificationLoggerSetup;

        /// <summary>
        /// Creates instance
        /// </summary>
        /// <param name="outboundNotificationCreator"> The outbound notification creator </param>
        public NotificationEnqueuingService(IOutboundNotificationCreator outboundNotificationCreator, INotificationLoggerSetup notificationLoggerSetup)
        {
            this.outboundNotificationCreator = outboundNotificationCreator;
            this.notificationLoggerSetup = notificationLoggerSetup;
            // Logging setup is on by default, so a caller must set LoggingEnabled to false to skip
            // it.
            this.LoggingEnabled = true;
        }

        public bool LoggingEnabled { get; set; }

        /// <summary>
        /// Send an Email
        /// </summary>
        /// <param name="emailNotification">
        /// Details for sending the email
        /// </param>
        public NotificationSendResult SendEmail(EmailNotification emailNotification)
        {
            // Runs before the try block, so an exception thrown by the logger setup reaches the
            // caller without the error logging below.
            SetupNotificationLogger();
            try
            {
                var result = this.outboundNotificationCreator.EnqueueOutboundEmail(emailNotification);

                return result;

            }
            catch (Exception ex)
            {
                // Both checks guard the interpolated message; with a null notification or null
                // Details, the generic message without an identifier is logged instead.
                if (emailNotification != null && emailNotification.Details != null)
                {
                    NotificationLogger.Current.Error($"NotificationSenderService: SendEmail Exception {emailNotification.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier}", ex);
                }
                else
                {
                    NotificationLogger.Current.Error($"NotificationSenderService: SendEmail Exception", ex);
                }
                // The bare throw rethrows the original exception with its stack trace, so the
                // caller sees the creator's failure after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// Send an SmsMessage
        /// </summary>
        /// <param name="smsMessageNotification">
        /// Details for sending the sms message
        /// </param>
        public NotificationSendResult SendSmsMessage(SmsMessageNotification smsMessageNotification)
        {
            SetupNotificationLogger();
            try
            {
                return this.outboundNotificationCreator.EnqueueOutboundSmsMessage(smsMessageNotification);
            }
            catch (Exception ex)
            {
                if (smsMessageNotification != null && smsMessageNotification.Details != null)
                {
                    NotificationLogger.Current.Error($"NotificationSenderService: SendSmsMessage Exception {smsMessageNotification.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier}", ex);
                }
                else
                {
                    NotificationLogger.Current.Error($"NotificationSenderService: SendSmsMessage Exception", ex);
                }

                throw;
            }
        }

        private void SetupNotificationLogger()
        {
            // When logging is disabled, Setup is skipped, but the catch blocks still write through
            // NotificationLogger.Current.
            if (!this.LoggingEnabled)
            {
                return;
            }

            notificationLoggerSetup.Setup();
        }
    }
}

/*
 * Public entry point for queuing email and SMS notifications. Each call prepares notification
 * logging, delegates to the outbound notification creator and returns its result. Any exception
 * from the creator, including its validation errors, is logged with the recipient's identifier
 * when the notification and its Details are present, then rethrown, so callers still see the
 * original failure.
 */
using FrameworkBO.Server.Notifications.NotificationEnqueuing.BusinessLogic;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace FrameworkBO.Server.Notifications.NotificationEnqueuing
{
    public class NotificationEnqueuingService : INotificationEnqueuingService
    {
        private readonly IOutboundNotificationCreator outboundNotificationCreator;
        private readonly INotificationLoggerSetup notificationLoggerSetup;

        public NotificationEnqueuingService(IOutboundNotificationCreator outboundNotificationCreator, INotificationLoggerSetup notificationLoggerSetup)
        {
            this.outboundNotificationCreator = outboundNotificationCreator;
            this.notificationLoggerSetup = notificationLoggerSetup;
            // Logging setup is on by default; callers can turn it off through LoggingEnabled
            // before sending.
            LoggingEnabled = true;
        }

        public bool LoggingEnabled { get; set; }

        public NotificationSendResult SendEmail(EmailNotification emailNotification)
        {
            // Setup runs before the try block, so a failure inside it propagates without the error
            // logging below.
            SetupNotificationLogger();
            try
            {
                return outboundNotificationCreator.EnqueueOutboundEmail(emailNotification);
            }
            catch (System.Exception ex)
            {
                // A null notification arrives here as the creator's ArgumentNullException; these
                // checks send it to the generic message instead of dereferencing null.
                if (emailNotification != null && emailNotification.Details != null)
                {
                    NotificationLogger.Current.Error($"NotificationSenderService: SendEmail Exception {emailNotification.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier}", ex);
                }
                else
                {
                    NotificationLogger.Current.Error($"NotificationSenderService: SendEmail Exception", ex);
                }
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
        
        public NotificationSendResult SendSmsMessage(SmsMessageNotification smsMessageNotification)
        {
            SetupNotificationLogger();
            try
            {
                return outboundNotificationCreator.EnqueueOutboundSmsMessage(smsMessageNotification);
            }
            catch (System.Exception ex)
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
            // When disabled, no setup is performed and logging uses whatever
            // NotificationLogger.Current already is.
            if (!LoggingEnabled)
            {
                return;
            }

            notificationLoggerSetup.Setup();
        }
    }
}

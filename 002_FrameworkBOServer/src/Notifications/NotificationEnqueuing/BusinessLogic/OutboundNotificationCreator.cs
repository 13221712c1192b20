/*
 * Turns validated email and SMS notifications into outbound transmission records, which a
 * repository stores for later sending. Each enqueue call follows the same order: validate the
 * input and throw on the first broken rule, then check that the channel is enabled in
 * configuration. It then builds an OutboundNotificationMessage tagged with the channel's
 * transmission configuration and integration partner ids, attaches the notification as payload,
 * and hands it to the repository's Create. A disabled channel is reported through an unsuccessful
 * NotificationSendResult rather than an exception, so callers must inspect IsSuccess.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.Prm.BusinessObject;
using System;
using System.Linq;

namespace FrameworkBO.Server.Notifications.NotificationEnqueuing.BusinessLogic
{
    public class OutboundNotificationCreator : IOutboundNotificationCreator
    {
        private readonly INotificationConfiguration notificationConfiguration;
        private readonly INotificationsTransmissionOutboundRepository notificationsTransmissionOutboundRepository;

        public OutboundNotificationCreator(INotificationConfiguration notificationConfiguration, INotificationsTransmissionOutboundRepository notificationsTransmissionOutboundRepository)
        {
            this.notificationConfiguration = notificationConfiguration;
            this.notificationsTransmissionOutboundRepository = notificationsTransmissionOutboundRepository;
        }
        
        public NotificationSendResult EnqueueOutboundEmail(EmailNotification emailNotification)
        {
            // Validation runs before the enablement check, so malformed input throws even when
            // email sending is turned off.
            ValidateEmailNotification(emailNotification);

            if (!notificationConfiguration.IsEmailSendingEnabled())
            {
                // This result is built here without touching the repository.
                return new NotificationSendResult { IsSuccess = false, ResultDetails = new NotificationSendResult.ResultDetailData { Summary = "Unable to Send", Details = "Email sending is not Active." } };
            }

            OutboundNotificationMessage outboundNotificationMessage = new OutboundNotificationMessage
            {
                Identifier =
                {
                    TransmissionConfigurationUid = SystemGuid.TransmissionConfigurationSendGridUid,
                    IntegrationPartnerUid = SystemGuid.ListIntegrationPartnerSendGridUid
                }
            };
            outboundNotificationMessage.AddPayload(emailNotification);

            // The repository's result, including its success flag and the new record's id, is
            // returned to the caller as is after logging.
            NotificationSendResult notificationSendResult = notificationsTransmissionOutboundRepository.Create(outboundNotificationMessage);
            NotificationLogger.Current.Info($"EnqueueOutboundEmail Create Status Success {notificationSendResult.IsSuccess} TransmissionOutboundUid {notificationSendResult.TransmissionOutboundUid}");

            return notificationSendResult;
        }

        public NotificationSendResult EnqueueOutboundSmsMessage(SmsMessageNotification smsMessageNotification)
        {
            // As with email, bad input throws before the SMS enablement check.
            ValidateSmsMessageNotification(smsMessageNotification);

            if (!notificationConfiguration.IsSmsMessageSendingEnabled())
            {
                return new NotificationSendResult { IsSuccess = false, ResultDetails = new NotificationSendResult.ResultDetailData { Summary = "Unable to Send", Details = "SMS Message sending is not Activee." } };
            }

            OutboundNotificationMessage outboundNotificationMessage = new OutboundNotificationMessage
            {
                Identifier =
                {
                    TransmissionConfigurationUid = SystemGuid.TransmissionConfigurationTwilioUid,
                    IntegrationPartnerUid = SystemGuid.ListIntegrationPartnerTwilioUid
                }
            };
            outboundNotificationMessage.AddPayload(smsMessageNotification);

            NotificationSendResult notificationSendResult = notificationsTransmissionOutboundRepository.Create(outboundNotificationMessage);
            NotificationLogger.Current.Info($"EnqueueOutboundSmsMessage Status Success {notificationSendResult.IsSuccess} TransmissionOutboundUid {notificationSendResult.TransmissionOutboundUid}");

            return notificationSendResult;
        }
        
        /// <summary>
        /// Rules are checked in a fixed order and the first failure throws: null notification,
        /// missing sender address, no body, no subject, no recipient, invalid send group. A body
        /// needs only one of the two forms, so an empty HtmlContent with PlainTextContent "Hi"
        /// passes.
        /// </summary>
        private void ValidateEmailNotification(EmailNotification emailNotification)
        {
            if (emailNotification == null)
            {
                throw new ArgumentNullException(nameof(emailNotification));
            }

            if (emailNotification.From == null || string.IsNullOrEmpty(emailNotification.From.Email))
            {
                throw new ArgumentException($"{nameof(emailNotification)}.{nameof(emailNotification.From)}");
            }
            
            if (string.IsNullOrEmpty(emailNotification.HtmlContent) && string.IsNullOrEmpty(emailNotification.PlainTextContent))
            {
                throw new ArgumentException("Html or PlainText content is required");
            }

            if (string.IsNullOrEmpty(emailNotification.Subject))
            {
                // A missing or empty subject raises ArgumentNullException, while the field checks
                // above and below raise ArgumentException.
                throw new ArgumentNullException($"{nameof(emailNotification)}.{nameof(emailNotification.Subject)}");
            }

            if (!emailNotification.To.Any())
            {
                throw new ArgumentException("No TO address (recipient), at least one TO email address is required.");
            }

            if (!emailNotification.Details.SendGroup.IsValid())
            {
                throw new ArgumentException("A valid SendGroup is required.");
            }
        }

        /// <summary>
        /// SMS needs a sending number, a plain text body, a recipient number and a valid send
        /// group, checked in that order. Unlike email, there is no subject, and HTML content is not
        /// accepted in place of plain text.
        /// </summary>
        private void ValidateSmsMessageNotification(SmsMessageNotification smsMessageNotification)
        {
            if (smsMessageNotification == null)
            {
                throw new ArgumentNullException(nameof(smsMessageNotification));
            }

            if (string.IsNullOrEmpty(smsMessageNotification.SendingPhoneNumber))
            {
                throw new ArgumentException($"{nameof(smsMessageNotification)}.{nameof(smsMessageNotification.SendingPhoneNumber)}");
            }

            if (string.IsNullOrEmpty(smsMessageNotification.PlainTextContent))
            {
                throw new ArgumentException("PlainText content is required for SMS Message");
            }

            if (string.IsNullOrEmpty(smsMessageNotification.ToPhoneNumber))
            {
                throw new ArgumentException("No TO Phone Number (recipient), TO Phone Number is required.");
            }

            if (!smsMessageNotification.Details.SendGroup.IsValid())
            {
                throw new ArgumentException("A valid SendGroup is required.");
            }
        }
    }
}

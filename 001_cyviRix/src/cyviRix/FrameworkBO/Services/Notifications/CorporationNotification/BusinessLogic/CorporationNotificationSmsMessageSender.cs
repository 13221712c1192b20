/*
 * Sends a corporation notification as SMS text messages. IsSendNeeded checks the SMS permission
 * and text content, loads the corporation's contact record into a field and reports whether any
 * phone number is explicitly allowed. SendMessage relies on that cached record to build the
 * recipient list, so IsSendNeeded must run first for the same request. Each allowed number gets
 * its own SmsMessageNotification and its own SendStatus. Early exits, a disabled SMS switch and a
 * caught NotificationServiceException each return a single status.
 */
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.BusinessLogic
{
    public class CorporationNotificationSmsMessageSender : ICorporationNotificationSender
    {
        private readonly INotificationConfiguration notificationConfiguration;
        private readonly INotificationCorporationContactService notificationCorporationContactService;
        private readonly INotificationDocumentGeneratorFactory notificationDocumentGeneratorFactory;
        private readonly INotificationEnqueuingService notificationEnqueuing;
        /// <summary>
        /// Shared between IsSendNeeded, CreateRecipientList and
        /// AnyPhoneNumbersConfiguredForNoticationSending. It is replaced on each IsSendNeeded call
        /// that passes the permission and content check.
        /// </summary>
        private NotificationCorporationContactDto notificationCorporationContactDto;

        public CorporationNotificationSmsMessageSender(INotificationEnqueuingService notificationEnqueuing,
            INotificationCorporationContactService notificationCorporationContactService, INotificationDocumentGeneratorFactory
                notificationDocumentGeneratorFactory, INotificationConfiguration notificationConfiguration)
        {
            this.notificationCorporationContactService = notificationCorporationContactService;
            this.notificationDocumentGeneratorFactory = notificationDocumentGeneratorFactory;
            this.notificationEnqueuing = notificationEnqueuing;
            this.notificationConfiguration = notificationConfiguration;
            notificationCorporationContactDto = null;
        }

        public string SendType => "sms";

        public bool IsSendNeeded(NotificationRequest request)
        {
            if (!request.Permissions.SendSmsIfConfigiured || !NotificationRequest.IsTextContentAvailable(request))
            {
                return false;
            }

            notificationCorporationContactDto =
                notificationCorporationContactService.GetContact(
                    request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetCoporationUid());
            if (notificationCorporationContactDto == null)
            {
                // This exception is not a NotificationServiceException. Because IsSendNeeded also
                // runs outside SendMessage's try block, a missing corporation escapes SendMessage.
                throw new BatchProcessDetailException(
                    $"Unable to send sms message, Corporation not found {request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetCoporationUid()}");
            }

            return AnyPhoneNumbersConfiguredForNoticationSending();
        }

        public IEnumerable<SendStatus> SendMessage(NotificationRequest request)
        {
            // IsSendNeeded runs on every call, so the cached contact and the permission and
            // content checks always belong to this request.
            if (!IsSendNeeded(request))
            {
                // "Not needed" returns a blank status with no failure and no phone numbers.
                var resultSendStatus = new SendStatus(SendType);
                return new List<SendStatus> { resultSendStatus };
            }

            // Built before the enabled check so that the disabled-sending status still lists the
            // numbers that would have been texted.
            var toAddresses = CreateRecipientList();
            if (!notificationConfiguration.IsSmsMessageSendingEnabled())
            {
                NotificationLogger.Current.Info("CorporationNotificationSmsMessageSender - SMS Message Sending not Active.");
                var resultSendStatus = new SendStatus(SendType);
                resultSendStatus.SentSendStatusFailure("SMS Message sending is not Active.");
                resultSendStatus.PhoneNumbers = toAddresses;
                return new List<SendStatus> { resultSendStatus };
            }

            try
            {
                NotificationLogger.Current.Info("CorporationNotificationSmsMessageSender: SendMessage - begin");

                var sendResults = new List<SendStatus>();
                // One status per number. For example, contacts A (allowed true), B (allowed null)
                // and C (allowed false) yield only A, so one SMS and one SendStatus.
                foreach (var toPhoneNumber in toAddresses)
                {
                    var sendMessageSendStatus = new SendStatus(SendType) { PhoneNumbers = new List<string> { toPhoneNumber } };
                    // Content and from number are produced again for every recipient. If the from
                    // number is missing, the exception leaves the loop, and statuses already built
                    // for numbers enqueued earlier are not returned.
                    var contentAsText = CreatePlainTextContentToSend(request);
                    var fromTelephoneNumber = GetFromTelephoneNumber();
                    SendViaNotificationSender(request, toPhoneNumber, fromTelephoneNumber, contentAsText, sendMessageSendStatus);
                    sendResults.Add(sendMessageSendStatus);
                }

                NotificationLogger.Current.Info("CorporationNotificationSmsMessageSender: SendMessage - done");
                return sendResults;
            }
            catch (NotificationServiceException exception)
            {
                var resultSendStatus = new SendStatus(SendType);
                resultSendStatus.SentSendStatusFailure("Unable to Send", $"{exception}");
                return new List<SendStatus> { resultSendStatus };
            }
        }

        private void SendViaNotificationSender(NotificationRequest request, string toPhoneNumbers,
            string sendingPhoneNumber,
            string contentAsText, SendStatus sendStatus)
        {
            // The argument is a single phone number string, so Any() is true when it has at least
            // one character. CreateRecipientList never adds empty numbers.
            if (!toPhoneNumbers.Any())
            {
                return;
            }

            var notificationMessage = new SmsMessageNotification
            {
                SendingPhoneNumber = sendingPhoneNumber,
                ToPhoneNumber = toPhoneNumbers,
                PlainTextContent = contentAsText,
                Details = request.Details
            };

            // As with email, Result is kept even on failure, and only a successful enqueue marks
            // the status queued.
            sendStatus.Result = notificationEnqueuing.SendSmsMessage(notificationMessage);
            if (sendStatus.Result.IsSuccess)
            {
                sendStatus.SetQueued();
                return;
            }
        }

        private List<string> CreateRecipientList()
        {
            var toAddresses = new List<string>();
            foreach (var smsContactInfo in notificationCorporationContactDto.SmsContacts)
            {
                if (string.IsNullOrEmpty(smsContactInfo.PhoneNumber))
                {
                    continue;
                }

                // A null IsSmsMessageAllowed counts as not allowed; only an explicit true adds the
                // number. AnyPhoneNumbersConfiguredForNoticationSending applies the same filter,
                // so the two must change together.
                if (!smsContactInfo.IsSmsMessageAllowed.HasValue)
                {
                    continue;
                }

                if (smsContactInfo.IsSmsMessageAllowed.Value)
                {
                    toAddresses.Add(smsContactInfo.PhoneNumber);
                }
            }

            return toAddresses;
        }

        private string CreatePlainTextContentToSend(NotificationRequest request)
        {
            var notificationDocumentGeneratorService =
                notificationDocumentGeneratorFactory.GetDocumentGenerator(NotificationDocumentationType.Text);

            // Unlike the email sender, the generated text is passed on without any empty check.
            return notificationDocumentGeneratorService.Generate(request);
        }

        private string GetFromTelephoneNumber()
        {
            var fromAddress = notificationConfiguration.GetSmsMessageSendingPhoneNumber();
            // A null or empty configured number is logged and raised as
            // NotificationServiceException, which SendMessage turns into one failure status.
            if (!string.IsNullOrEmpty(fromAddress))
            {
                return fromAddress;
            }

            NotificationLogger.Current.Info(
                "NotificationSenderCorporationNotificationSmsMessageSenderService: Unable to send SMS Message - From phone number is not configured or is invalid.");
            throw new NotificationServiceException(
                "CorporationNotificationSmsMessageSender: Unable to send SMS Message - From phone number is not configured or is invalid");
        }

        private bool AnyPhoneNumbersConfiguredForNoticationSending()
        {
            // IsSendNeeded already throws on a null contact, so from there this method only sees a
            // loaded record.
            if (notificationCorporationContactDto == null)
            {
                return false;
            }

            foreach (var smsContactInfo in notificationCorporationContactDto.SmsContacts)
            {
                if (string.IsNullOrEmpty(smsContactInfo.PhoneNumber))
                {
                    continue;
                }

                if (!smsContactInfo.IsSmsMessageAllowed.HasValue)
                {
                    continue;
                }

                // Stops at the first number that passes the same checks CreateRecipientList uses,
                // so a true result means that list will not be empty.
                if (smsContactInfo.IsSmsMessageAllowed.Value)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

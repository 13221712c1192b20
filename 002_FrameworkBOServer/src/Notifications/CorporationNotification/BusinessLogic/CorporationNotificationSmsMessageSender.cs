/*
 * Sends a corporation notification as SMS text messages to each of the corporation's contacts that
 * allows SMS. IsSendNeeded checks the request's permission and text content, loads the corporation
 * contact into a field and reports whether any contact number qualifies. SendMessage calls it
 * first and then builds the recipient list from that same field, so the contact is instance state
 * that each check overwrites. Each recipient gets its own SendStatus and its own enqueued message.
 * Configuration decides whether sending is active and which number the messages come from.
 */
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using FrameworkBO.Server.Notifications.CorporationNotification.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;

namespace FrameworkBO.Server.Notifications.CorporationNotification.BusinessLogic
{
    public class CorporationNotificationSmsMessageSender : ICorporationNotificationSender
    {
        private readonly INotificationCorporationContactService notificationCorporationContactService;
        private readonly INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher;
        private readonly INotificationEnqueuingService notificationEnqueuing;
        private readonly INotificationConfiguration notificationConfiguration;

        /// <summary>
        /// Set by IsSendNeeded and read by CreateRecipientList and
        /// AnyPhoneNumbersConfiguredForNoticationSending, so those two rely on IsSendNeeded having
        /// run for the same request.
        /// </summary>
        private NotificationCorporationContactDto notificationCorporationContactDto;

        public CorporationNotificationSmsMessageSender(INotificationEnqueuingService notificationEnqueuing,
                                                       INotificationCorporationContactService notificationCorporationContactService,
                                                       INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher,
                                                       INotificationConfiguration notificationConfiguration)
        {
            this.notificationCorporationContactService = notificationCorporationContactService;
            this.notificationDocumentGeneratorDispatcher = notificationDocumentGeneratorDispatcher;
            this.notificationEnqueuing = notificationEnqueuing;
            this.notificationConfiguration = notificationConfiguration;

            this.notificationCorporationContactDto = null;
        }

        #region ICorporationNotificationSender - implementation .....

        public string SendType
        {
            get { return "sms"; }
        }

        /// <summary>
        /// Returns false when SMS is not permitted or the request has no text content. Throws
        /// BatchProcessDetailException when no contact exists for the recipient's corporation.
        /// Otherwise returns true only if some contact has a non-empty number with SMS explicitly
        /// allowed.
        /// </summary>
        public bool IsSendNeeded(NotificationRequest request)
        {
            if (request.Permissions.SendSmsIfConfigiured == false) return false;

            if (NotificationRequest.IsTextContentAvailable(request) == false) return false;

            // look up the corporation and check weather the SMS phone numbers are configured.
            this.notificationCorporationContactDto = this.notificationCorporationContactService.GetContact(request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetCorporationUid());
            if (this.notificationCorporationContactDto == null)
                throw new BatchProcessDetailException(string.Format("Unable to send sms message, Corporation not found {0}", request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetCorporationUid()));

            return AnyPhoneNumbersConfiguredForNoticationSending();
        }

        public IEnumerable<SendStatus> SendMessage(NotificationRequest request)
        {
            // IsSendNeeded runs on every call, so the cached contact and the permission and
            // content checks always belong to this request.
            if (IsSendNeeded(request) == false)
            {
                // When no send is needed, the returned status has nothing set on it, unlike the
                // explicit failures below.
                var sendStatus = new SendStatus(this.SendType);
                return new List<SendStatus>() { sendStatus };
            }

            var recipientPhoneNumbers = CreateRecipientList();

            // Disabled sending yields one failure status that lists every would-be recipient, and
            // nothing is enqueued.
            if (this.notificationConfiguration.IsSmsMessageSendingEnabled() == false)
            {
                var message = "SMS Message sending is not Active.";
                NotificationLogger.Current.Info("CorporationNotificationSmsMessageSender - SMS Message Sending not Active.");
                var sendStatus = new SendStatus(this.SendType);
                sendStatus.SentSendStatusFailure(message, null);
                sendStatus.PhoneNumbers = recipientPhoneNumbers;
                return new List<SendStatus>() { sendStatus };
            }

            try
            {
                NotificationLogger.Current.Info("CorporationNotificationSmsMessageSender: SendMessage - begin");
                var sendStatuses = new List<SendStatus>();

                foreach (var recipentPhoneNumber in recipientPhoneNumbers)
                {
                    var sendStatus = new SendStatus(this.SendType) { PhoneNumbers = new List<string>() { recipentPhoneNumber } };

                    // The text is generated again for each recipient from the same request.
                    var plainTextToSend = CreatePlainTextContentToSend(request);

                    // get configured telephone number - this is the SMS Number that messages are sent from
                    var fromTelephoneNumber = this.GetFromTelephoneNumber();

                    // Each status carries only its own number, so a number listed twice among the
                    // contacts is sent two messages.
                    SendViaNotificationSender(request, recipentPhoneNumber, fromTelephoneNumber, plainTextToSend, sendStatus);
                    sendStatuses.Add(sendStatus);
                }

                NotificationLogger.Current.Info("CorporationNotificationSmsMessageSender: SendMessage - done");
                return sendStatuses;
            }
            catch (NotificationServiceException ex)
            {
                // Any NotificationServiceException inside the loop replaces the statuses already
                // built with this single failure. Example: with two recipients and no sender
                // number configured, the first iteration throws and the caller gets one "Unable to
                // Send" status.
                var sendStatus = new SendStatus(this.SendType);
                sendStatus.SentSendStatusFailure("Unable to Send", ex.ToString());
                return new List<SendStatus>() { sendStatus };
            }
        }

        /// <summary>
        /// Keeps contacts in order when the number is non-empty and IsSmsMessageAllowed is true; a
        /// null flag counts as not allowed, and duplicates are kept. Example: contacts (N1, true),
        /// (empty, true), (N2, null) and (N3, false) yield only N1.
        /// </summary>
        private List<string> CreateRecipientList()
        {
            var results = new List<string>();

            foreach (var smsContactInfo in notificationCorporationContactDto.SmsContacts)
            {
                 if(string.IsNullOrEmpty(smsContactInfo.PhoneNumber)) continue;
                 if (!smsContactInfo.IsSmsMessageAllowed.HasValue) continue;
                 if (smsContactInfo.IsSmsMessageAllowed.Value)
                 {
                     results.Add(smsContactInfo.PhoneNumber);
                 }
            }

            return results;
        }

        #endregion

        private void SendViaNotificationSender(NotificationRequest request, string toPhoneNumbers, string sendingPhoneNumber, string contentAsText, SendStatus sendStatus)
        {
            // An empty number leaves sendStatus.Result unset and enqueues nothing;
            // CreateRecipientList already excludes empty numbers.
            if (!toPhoneNumbers.Any()) return;

            var smsNotification = new SmsMessageNotification
            {
                SendingPhoneNumber = sendingPhoneNumber,
                ToPhoneNumber = toPhoneNumbers,
                PlainTextContent = contentAsText,
                Details = request.Details
            };

            sendStatus.Result = this.notificationEnqueuing.SendSmsMessage(smsNotification);
            // Only a successful enqueue marks the status as queued; a failed Result stays on the
            // status as returned.
            if (sendStatus.Result.IsSuccess) sendStatus.SetQueued();
        }

        #region Format Content to Sender ....

        private string CreatePlainTextContentToSend(NotificationRequest request)
        {
            var plainText = this.notificationDocumentGeneratorDispatcher.Generate(NotificationDocumentationType.Text, request);
            return plainText;
        }

        private string GetFromTelephoneNumber()
        {
            // Read again for each recipient. An empty value is logged and thrown as
            // NotificationServiceException, which SendMessage catches.
            string fromTelephoneNumber = this.notificationConfiguration.GetSmsMessageSendingPhoneNumber();
            if (string.IsNullOrEmpty(fromTelephoneNumber) == false)
                return fromTelephoneNumber;

            NotificationLogger.Current.Info("NotificationSenderCorporationNotificationSmsMessageSenderService: Unable to send SMS Message - From phone number is not configured or is invalid.");
            throw new NotificationServiceException("CorporationNotificationSmsMessageSender: Unable to send SMS Message - From phone number is not configured or is invalid");
        }
        #endregion

        /// <summary>
        /// Uses the same filter as CreateRecipientList, so it returns true exactly when that list
        /// would be non-empty, and false when no contact has been loaded.
        /// </summary>
        private bool AnyPhoneNumbersConfiguredForNoticationSending()
        {
            if (this.notificationCorporationContactDto == null) return false;

            foreach (var smsContactInfo in notificationCorporationContactDto.SmsContacts )
            {                
                 if(string.IsNullOrEmpty(smsContactInfo.PhoneNumber)) continue;
                 if (!smsContactInfo.IsSmsMessageAllowed.HasValue) continue;
                 if(smsContactInfo.IsSmsMessageAllowed.Value)
                     return true;
            }

            return false;
        }
    }
}

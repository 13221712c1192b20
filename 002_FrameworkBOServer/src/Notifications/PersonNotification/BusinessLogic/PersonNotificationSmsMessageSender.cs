/*
 * Turns a notification request into SMS messages, queuing one per allowed phone number.
 * IsSendNeeded checks permission and text content and loads the person's contact record into an
 * instance field. It throws BatchProcessDetailException when the record is missing and reports
 * whether any SMS contact qualifies. SendMessage calls IsSendNeeded first, builds the recipient
 * list from the stored record and checks that SMS sending is enabled. It then enqueues one
 * SmsMessageNotification per number and returns one SendStatus per number. A
 * NotificationServiceException in the loop replaces all of those statuses with a single failure
 * status.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    public class PersonNotificationSmsMessageSender : IPersonNotificationSender
    {
        private readonly INotificationConfiguration notificationConfiguration;
        private readonly INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher;
        private readonly INotificationEnqueuingService notificationEnqueuing;
        private readonly IPersonContactInformationRepository personContactInformationRepository;
        /// <summary>
        /// CreateRecipientList and AnyPhoneNumbersConfiguredForNoticationSending read the record
        /// left here by IsSendNeeded.
        /// </summary>
        private PersonContactInformationDto personContactInformationDto;

        public PersonNotificationSmsMessageSender(INotificationEnqueuingService notificationEnqueuing,
            IPersonContactInformationRepository personContactInformationRepository, INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher,
            INotificationConfiguration notificationConfiguration)
        {
            this.personContactInformationRepository = personContactInformationRepository;
            this.notificationDocumentGeneratorDispatcher = notificationDocumentGeneratorDispatcher;
            this.notificationEnqueuing = notificationEnqueuing;
            this.notificationConfiguration = notificationConfiguration;
        }

        public string SendType => "sms";

        public bool IsSendNeeded(NotificationRequest request)
        {
            if (!request.Permissions.SendSmsIfConfigiured || !NotificationRequest.IsTextContentAvailable(request))
            {
                return false;
            }

            // The contact record is kept on the instance for CreateRecipientList; each call
            // replaces it with the record of this request's person.
            personContactInformationDto = personContactInformationRepository.GetContactInformation(request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetPersonUid());
            if (personContactInformationDto == null)
            {
                // This exception type is not the one SendMessage catches, and it is thrown before
                // SendMessage's try block, so it always reaches the caller.
                throw new BatchProcessDetailException($"Unable to send sms message, person not found {request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetPersonUid()}");
            }

            // This applies the same filter as CreateRecipientList, so true means the list built
            // next has at least one number.
            return AnyPhoneNumbersConfiguredForNoticationSending();
        }

        public IEnumerable<SendStatus> SendMessage(NotificationRequest request)
        {
            // The contact record is looked up again for each request before it is used.
            if (!IsSendNeeded(request))
            {
                // The not-needed status carries only the send type, with no failure and no
                // numbers.
                SendStatus notNeeded = new SendStatus(SendType);
                return new List<SendStatus> {notNeeded};

            }
            List<string> sendToPhoneNumbers = CreateRecipientList();


            // Disabled SMS sending returns one failure status that still lists the numbers that
            // would have been used.
            if (!notificationConfiguration.IsSmsMessageSendingEnabled())
            {
                NotificationLogger.Current.Info("PersonNotificationSmsMessageSender - SMS Message Sending not Active.");
                SendStatus notSent = new SendStatus(SendType);
                notSent.SentSendStatusFailure("SMS Message sending is not Active.", null);
                notSent.PhoneNumbers = sendToPhoneNumbers;
                return new List<SendStatus> {notSent};
            }
            
            try
            {
                NotificationLogger.Current.Info("PersonNotificationSmsMessageSender: SendMessage - begin");

                // There is one status per number. Two allowed numbers give two statuses, each
                // holding one number and its own enqueue result.
                List<SendStatus> returnStatusForEach = new List<SendStatus>();
                foreach (string sendToPhoneNumber in sendToPhoneNumbers)
                {
                    SendStatus sendTheMessage = new SendStatus(SendType)
                    {
                        PhoneNumbers = new List<string>{sendToPhoneNumber}
                    };
                    // Content and the from number are fetched inside the loop, so three numbers
                    // mean three Generate calls and three configuration reads.
                    string contentAsText = CreatePlainTextContentToSend(request);
                    // A missing from number throws NotificationServiceException on the first pass,
                    // before anything is enqueued.
                    string fromPhoneNumber = GetFromTelephoneNumber();

                    SendViaNotificationSender(request, sendToPhoneNumber, fromPhoneNumber, contentAsText, sendTheMessage);
                    returnStatusForEach.Add(sendTheMessage);
                }
                
                NotificationLogger.Current.Info("PersonNotificationSmsMessageSender: SendMessage - done");
                
                return returnStatusForEach;
            }
            catch (NotificationServiceException e)
            {
                // just record that it was unable to send for any reason
                SendStatus unableToSend = new SendStatus(SendType);
                // Statuses already collected for earlier numbers are dropped here, so the result
                // no longer shows any messages enqueued before the exception.
                unableToSend.SentSendStatusFailure("Unable to Send", e.ToString());
                return new List<SendStatus> {unableToSend};
            }
        }
        private void SendViaNotificationSender(NotificationRequest request, string toPhoneNumbers, string sendingPhoneNumber, string contentAsText, SendStatus sendStatus)
        {
            // The argument is one number string, and Any() tests whether it has at least one
            // character, so an empty string enqueues nothing.
            if (!toPhoneNumbers.Any())
            {
                return;
            }

            SmsMessageNotification smsMessageNotification = new SmsMessageNotification
            {
                SendingPhoneNumber = sendingPhoneNumber,
                ToPhoneNumber = toPhoneNumbers,
                PlainTextContent = contentAsText,
                Details = request.Details
            };

            // SetQueued is applied only on a successful enqueue result. A failed result stays in
            // Result for the caller to inspect.
            sendStatus.Result = notificationEnqueuing.SendSmsMessage(smsMessageNotification);

            if (sendStatus.Result.IsSuccess)
            {
                sendStatus.SetQueued();
            }
        }

        /// <summary>
        /// A contact is kept only when its number is non-empty and IsSmsMessageAllowed is
        /// explicitly true. Of contacts {"", true}, {"a", null}, {"b", false} and {"c", true}, only
        /// "c" is kept.
        /// </summary>
        private List<string> CreateRecipientList()
        {
            List<string> phoneNumbersToSendTo = new List<string>();
            foreach (PersonContactInformationDto.SmsContactInfo smsContact in personContactInformationDto.SmsContacts)
            {
                if (string.IsNullOrEmpty(smsContact.PhoneNumber))
                {
                    continue;
                }
                if (!smsContact.IsSmsMessageAllowed.HasValue)
                {
                    continue;
                }
                if (!smsContact.IsSmsMessageAllowed.Value)
                {
                    continue;
                }

                phoneNumbersToSendTo.Add(smsContact.PhoneNumber);
            }

            return phoneNumbersToSendTo;
        }


        /// <summary>
        /// Unlike the email sender there is no empty check here. Availability of text content was
        /// checked through IsTextContentAvailable in IsSendNeeded.
        /// </summary>
        private string CreatePlainTextContentToSend(NotificationRequest request)
        {
            return notificationDocumentGeneratorDispatcher.Generate(NotificationDocumentationType.Text, request);
        }

        /// <summary>
        /// An empty configured number is logged and thrown as NotificationServiceException, which
        /// SendMessage turns into a single failure status.
        /// </summary>
        private string GetFromTelephoneNumber()
        {
            string fromPhoneNumber = notificationConfiguration.GetSmsMessageSendingPhoneNumber();
            if (!string.IsNullOrEmpty(fromPhoneNumber))
            {
                return fromPhoneNumber;
            }

            NotificationLogger.Current.Info("NotificationSenderService: Unable to send SMS Message - From phone number is not configured or is invalid.");
            throw new NotificationServiceException("NotificationSenderService: Unable to send SMS Message - From phone number is not configured or is invalid");
        }

        private bool AnyPhoneNumbersConfiguredForNoticationSending()
        {
            // With no stored record the answer is false. Otherwise it returns true at the first
            // contact that passes the same tests as CreateRecipientList.
            if (personContactInformationDto is null)
            {
                return false;
            }
            foreach (PersonContactInformationDto.SmsContactInfo smsContact in personContactInformationDto.SmsContacts)
            {
                if (string.IsNullOrEmpty(smsContact.PhoneNumber))
                {
                    continue;
                }
                if (!smsContact.IsSmsMessageAllowed.HasValue)
                {
                    continue;
                }
                if (!smsContact.IsSmsMessageAllowed.Value)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
    }
}

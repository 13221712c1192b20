/*
 * Sends a corporation notification by email. IsSendNeeded checks the request's email permission
 * and HTML content, then uses the lookup the factory picks for the request's send group to find
 * the allowed recipients. It stores those recipients in a property that SendMessage reads later.
 * SendMessage calls IsSendNeeded first, then checks the subject and the global email switch,
 * builds the HTML body and from address, and enqueues one EmailNotification. Every path of
 * SendMessage returns a list with exactly one SendStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces;
using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

namespace cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.BusinessLogic
{
    public class CorporationNotificationEmailSender : ICorporationNotificationSender
    {
        private readonly IAllowedEmailAddressForCorporationLookupBySendGroupFactory
            allowedEmailAddressForCorporationLookupBySendGroupFactory;

        private readonly INotificationConfiguration notificationConfiguration;
        private readonly INotificationDocumentGeneratorFactory notificationDocumentGeneratorFactory;
        private readonly INotificationEnqueuingService notificationEnqueuing;

        public CorporationNotificationEmailSender(IAllowedEmailAddressForCorporationLookupBySendGroupFactory
                allowedEmailAddressForCorporationLookupBySendGroupFactory,
            INotificationEnqueuingService notificationEnqueuing, INotificationDocumentGeneratorFactory
                notificationDocumentGeneratorFactory, INotificationConfiguration notificationConfiguration)
        {
            this.notificationDocumentGeneratorFactory = notificationDocumentGeneratorFactory;
            this.notificationEnqueuing = notificationEnqueuing;
            this.notificationConfiguration = notificationConfiguration;
            this.allowedEmailAddressForCorporationLookupBySendGroupFactory =
                allowedEmailAddressForCorporationLookupBySendGroupFactory;
        }

        /// <summary>
        /// Set only by IsSendNeeded and read by CreateRecipientList. It is null until IsSendNeeded
        /// has run past its permission and content check, so CreateRecipientList must not run
        /// before that.
        /// </summary>
        private IEnumerable<EmailAddress> AllowedEmailAddresses { get; set; }

        public string SendType => "email";

        public bool IsSendNeeded(NotificationRequest request)
        {
            // Returns false before any lookup, so in this case AllowedEmailAddresses keeps
            // whatever an earlier call left in it.
            if (!request.Permissions.SendEmailIfConfigured || !NotificationRequest.IsHtmlContentAvailable(request))
            {
                return false;
            }

            var corporationUid = request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetCoporationUid();
            var allowedEmailAddressLookup =
                allowedEmailAddressForCorporationLookupBySendGroupFactory.GetInstance(request.Details.SendGroup);
            // A null lookup means no implementation matches the send group. This throws rather
            // than returning false, so the caller gets an exception instead of a "not needed"
            // answer.
            if (allowedEmailAddressLookup == null)
            {
                throw new NotificationServiceException(
                    $"IsSendNeeded unable to get email addresses for Corporation {corporationUid}");
            }

            AllowedEmailAddresses = allowedEmailAddressLookup.AllowedEmailAddresses(corporationUid);
            return AllowedEmailAddresses.Any();
        }

        public IEnumerable<SendStatus> SendMessage(NotificationRequest request)
        {
            // Created first so that every early return carries the "email" send type. When no send
            // is needed it goes back with no failure set and no recipients.
            var sendStatus = new SendStatus(SendType);

            // Addresses are looked up again for each request, so a list left from an earlier
            // request is never reused.
            if (!IsSendNeeded(request))
            {
                return new List<SendStatus> { sendStatus };
            }

            // Recipients and subject are recorded before the subject and enabled checks, so a
            // failed status still shows who would have received the message.
            var toAddresses = CreateRecipientList();
            sendStatus.ToEmailAddresses = toAddresses;
            sendStatus.EmailSubject = request.Content.Subject;

            if (string.IsNullOrEmpty(request.Content.Subject))
            {
                NotificationLogger.Current.Info("CorporationNotificationEmailSender - No Subject, Subject is required.");
                sendStatus.SentSendStatusFailure("No Subject for Email, Subject is required.");
                return new List<SendStatus> { sendStatus };
            }

            if (!notificationConfiguration.IsEmailSendingEnabled())
            {
                NotificationLogger.Current.Info("CorporationNotificationEmailSender - Email Sending not Active.");
                sendStatus.SentSendStatusFailure("Email sending is not Active.");
                return new List<SendStatus> { sendStatus };
            }

            SendNotification(request, toAddresses, sendStatus);
            return new List<SendStatus> { sendStatus };
        }

        private void SendNotification(NotificationRequest request, List<EmailAddress> toAddresses, SendStatus sendStatus)
        {
            try
            {
                // Only NotificationServiceException is caught below. An InvalidOperationException
                // from CreateHtmlContentToSend leaves SendMessage uncaught.
                NotificationLogger.Current.Info($"CorporationNotificationEmailSender: SendMessage To: {toAddresses.ItemsToString()} - begin");

                // The body is built before the from address is read, so a missing from address is
                // reported only after document generation has run.
                var contentAsHtml = CreateHtmlContentToSend(request);
                var fromAddress = GetFromAddress();
                SendViaNotificationSender(request, toAddresses, fromAddress, contentAsHtml, sendStatus);

                NotificationLogger.Current.Info("CorporationNotificationEmailSender: SendMessage - done");
            }
            catch (NotificationServiceException exception)
            {
                // The full exception text is kept as the failure detail. This path is reached when
                // the from address is missing or when a lookup or enqueue raises
                // NotificationServiceException.
                sendStatus.SentSendStatusFailure("Unable to Send", $"{exception}");
            }
        }

        private void SendViaNotificationSender(NotificationRequest request, List<EmailAddress> toAddresses,
            EmailAddress fromAddress,
            string contentAsHtml, SendStatus sendStatus)
        {
            // An empty list leaves the status untouched. After IsSendNeeded has returned true, the
            // list has at least one entry.
            if (!toAddresses.Any())
            {
                return;
            }

            var notificationMessage = new EmailNotification
            {
                To = toAddresses,
                From = fromAddress,
                HtmlContent = contentAsHtml,
                Subject = request.Content.Subject,
                Details = request.Details
            };

            // The enqueue result is stored whether or not it succeeded. Only success marks the
            // status queued, so on failure the caller has to read Result to see why.
            sendStatus.Result = notificationEnqueuing.SendEmail(notificationMessage);
            if (sendStatus.Result.IsSuccess)
            {
                sendStatus.SetQueued();
                return;
            }
        }

        private List<EmailAddress> CreateRecipientList()
        {
            return AllowedEmailAddresses.ToList();
        }

        private string CreateHtmlContentToSend(NotificationRequest request)
        {
            var notificationDocumentGeneratorService =
                notificationDocumentGeneratorFactory.GetDocumentGenerator(NotificationDocumentationType.Html);
            var notificationDocumentDetails = notificationDocumentGeneratorService.Generate(request);
            // A null or empty result from the HTML generator counts as a configuration problem
            // with the formatting template named in the message.
            if (!string.IsNullOrEmpty(notificationDocumentDetails))
            {
                return notificationDocumentDetails;
            }

            var formattingTemplateUid = Guid.Empty;
            if (request != null)
            {
                formattingTemplateUid = request.Details.DocumentGenerationDetails.RtfFormattingTemplateId
                    .FormattingTemplateUid;
            }

            throw new InvalidOperationException(
                $"Unable to generate HTML Content for Email Message - Verify that Formatting Template {formattingTemplateUid} is defined and configured for Notifications.");
        }

        private EmailAddress GetFromAddress()
        {
            var fromAddress = notificationConfiguration.GetEmailFromAddress();
            // A from address with an empty email is logged and turned into
            // NotificationServiceException, which SendNotification records as "Unable to Send".
            if (!string.IsNullOrEmpty(fromAddress.Email))
            {
                return fromAddress;
            }

            NotificationLogger.Current.Info(
                "CorporationNotificationEmailSender: Unable to send email - From Email Address is not configured or is invalid.");
            throw new NotificationServiceException(
                "CorporationNotificationEmailSender: Unable to send email - From Email Address is not configured or is invalid");
        }
    }
}

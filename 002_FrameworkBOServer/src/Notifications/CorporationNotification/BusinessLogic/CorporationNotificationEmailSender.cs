/*
 * Sends a corporation notification as an email: it finds allowed recipients, renders HTML, and
 * hands an EmailNotification to the enqueuing service. IsSendNeeded checks permissions and HTML
 * availability, then runs the address lookup and stores the result in AllowedEmailAddresses.
 * SendMessage calls IsSendNeeded again, so the stored list belongs to the current request before
 * CreateRecipientList reads it. The SendStatus records recipients and subject. It is marked failed
 * for a missing subject, for disabled email sending, or for a NotificationServiceException while
 * sending. Whenever SendMessage returns, it returns a list with that one status.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.Notifications.CorporationNotification.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.CorporationNotification.BusinessLogic
{
    using System.Linq;

    public class CorporationNotificationEmailSender : ICorporationNotificationSender
    {
        private readonly IAllowedEmailAddressForCorporationDispatcher allowedEmailAddressForCorporationDispatcher;
        private readonly INotificationConfiguration notificationConfiguration;
        private readonly INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher;
        private readonly INotificationEnqueuingService notificationEnqueuing;

        public CorporationNotificationEmailSender(
            IAllowedEmailAddressForCorporationDispatcher allowedEmailAddressForCorporationDispatcher,
            INotificationEnqueuingService notificationEnqueuing,
            INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher,
            INotificationConfiguration notificationConfiguration)
        {
            this.notificationDocumentGeneratorDispatcher = notificationDocumentGeneratorDispatcher;
            this.notificationEnqueuing = notificationEnqueuing;
            this.notificationConfiguration = notificationConfiguration;
            this.allowedEmailAddressForCorporationDispatcher = allowedEmailAddressForCorporationDispatcher;
        }

        /// <summary>
        /// Label passed to each SendStatus this sender creates.
        /// </summary>
        public string SendType => "email";

        /// <summary>
        /// State is held between calls on the same instance; SendMessage fills it again for its own
        /// request.
        /// </summary>
        private IEnumerable<EmailAddress> AllowedEmailAddresses { get; set; }

        public bool IsSendNeeded(NotificationRequest request)
        {
            // If either check fails, no lookup runs and AllowedEmailAddresses keeps whatever an
            // earlier call stored. SendMessage then returns early, so that older list is not used.
            if (!request.Permissions.SendEmailIfConfigured || !NotificationRequest.IsHtmlContentAvailable(request))
            {
                return false;
            }

            // The corporation is taken from the recipient identifier; the lookup uses it together
            // with the request's send group.
            Guid corporationUid = request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetCorporationUid();

            AllowedEmailAddresses = allowedEmailAddressForCorporationDispatcher
                .AllowedEmailAddresses(request.Details.SendGroup, corporationUid);

            return AllowedEmailAddresses.Any();
        }

        public IEnumerable<SendStatus> SendMessage(NotificationRequest request)
        {
            var sendStatus = new SendStatus(SendType);
            // The lookup runs again for each request. If it finds no address, a blank status with
            // no recipients is returned.
            if (IsSendNeeded(request) == false)
            {
                return new List<SendStatus>
                {
                    sendStatus,
                };
            }

            // Reads the list stored by the IsSendNeeded call above. ToList copies it, so later
            // reassignment of the property does not change these recipients.
            List<EmailAddress> toAddresses = CreateRecipientList();
            // Recipients and subject are set before the checks below, so even a failure status
            // shows who would have been mailed.
            sendStatus.ToEmailAddresses = toAddresses;
            sendStatus.EmailSubject = request.Content.Subject;

            // A missing subject is reported before the configuration switch is checked.
            if (string.IsNullOrEmpty(request.Content.Subject))
            {
                NotificationLogger.Current.Info("CorporationNotificationEmailSender - No Subject, Subject is required.");
                sendStatus.SentSendStatusFailure("No Subject for Email, Subject is required.", null);
                return new List<SendStatus>
                {
                    sendStatus,
                };
            }

            // Checked after recipients and subject are known, so a disabled configuration still
            // yields a status that names the recipients.
            if (notificationConfiguration.IsEmailSendingEnabled() == false)
            {
                NotificationLogger.Current.Info("CorporationNotificationEmailSender - Email Sending not Active.");
                sendStatus.SentSendStatusFailure("Email sending is not Active.", null);
                return new List<SendStatus>
                {
                    sendStatus,
                };
            }

            // Fills in the result and queued state on success. Only NotificationServiceException
            // is turned into a failure status; any other exception leaves this method.
            SendNotification(request, toAddresses, sendStatus);

            return new List<SendStatus>
            {
                sendStatus,
            };
        }

        private void SendNotification(NotificationRequest request, List<EmailAddress> toAddresses, SendStatus sendStatus)
        {
            try
            {
                NotificationLogger.Current.Info(
                    "CorporationNotificationEmailSender: SendMessage To: " + toAddresses.ItemsToString() + " - begin");

                // HTML is generated before the From address is read, so a missing template
                // surfaces as InvalidOperationException before any From check runs.
                string contentAsHtml = CreateHtmlContentToSend(request);
                EmailAddress fromAddress = GetFromAddress();
                SendViaNotificationSender(request, toAddresses, fromAddress, contentAsHtml, sendStatus);

                NotificationLogger.Current.Info("CorporationNotificationEmailSender: SendMessage - done");
            }
            catch (NotificationServiceException ex)
            {
                // Failures such as a missing From address end up here and are recorded on the
                // status instead of being thrown.
                sendStatus.SentSendStatusFailure("Unable to Send", ex.ToString());
            }
        }

        private void SendViaNotificationSender(NotificationRequest request, List<EmailAddress> toAddresses, EmailAddress fromAddress,
            string contentAsHtml,
            SendStatus sendStatus)
        {
            // An empty list leaves the status without a Result. Through SendMessage the list is
            // never empty, because IsSendNeeded required at least one address.
            if (toAddresses.Any() == false)
            {
                return;
            }

            var notification = new EmailNotification
            {
                To = toAddresses,
                From = fromAddress,
                HtmlContent = contentAsHtml,
                Subject = request.Content.Subject,
                Details = request.Details
            };

            // The enqueuing service's result is stored whatever its outcome; the status is marked
            // queued only when that result reports success.
            sendStatus.Result = notificationEnqueuing
                .SendEmail(notification);
            if (sendStatus.Result.IsSuccess)
            {
                sendStatus.SetQueued();
            }
        }

        private List<EmailAddress> CreateRecipientList()
        {
            return AllowedEmailAddresses.ToList();
        }

        private string CreateHtmlContentToSend(NotificationRequest request)
        {
            string contentAsHtml = notificationDocumentGeneratorDispatcher.Generate(
                NotificationDocumentationType.Html,
                request);

            // A null or empty document from the generator counts as no HTML and leads to the
            // exception below.
            if (!string.IsNullOrEmpty(contentAsHtml))
            {
                return contentAsHtml;
            }

            // Used only when request is null, so the error message can still be formatted.
            Guid formattingTemplateUid = Guid.Empty;
            if (request != null)
            {
                formattingTemplateUid = request.Details.DocumentGenerationDetails.RtfFormattingTemplateId.FormattingTemplateUid;
            }

            throw new InvalidOperationException(
                $"Unable to generate HTML Content for Email Message - Verify that Formatting Template {formattingTemplateUid} is defined and configured for Notifications.");
        }

        private EmailAddress GetFromAddress()
        {
            EmailAddress notificationEmailAddress = notificationConfiguration.GetEmailFromAddress();
            // An empty From address throws NotificationServiceException, which SendNotification
            // records as "Unable to Send".
            if (string.IsNullOrEmpty(notificationEmailAddress.Email))
            {
                NotificationLogger.Current.Info("CorporationNotificationEmailSender: Unable to send email - From Email Address is not configured or is invalid.");
                throw new NotificationServiceException(
                    "CorporationNotificationEmailSender: Unable to send email - From Email Address is not configured or is invalid");
            }

            return notificationEmailAddress;
        }
    }
}

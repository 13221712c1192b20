/*
 * Turns a notification request into one email queued through the enqueuing service. IsSendNeeded
 * checks permission and HTML content, then gets the allowed addresses for the request's send group
 * and person and stores the list with the request. SendMessage reuses that list for the same
 * request object. It then checks the subject and whether email sending is enabled, builds the
 * HTML, reads the from address and enqueues a single EmailNotification for all recipients. The
 * list and request are instance state, so calls for different requests on one instance replace
 * each other's lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic
{
    public class PersonNotificationEmailSender : IPersonNotificationSender
    {
        private readonly IAllowedEmailAddressForPersonDispatcher allowedEmailAddressForPersonDispatcher;
        private readonly INotificationConfiguration notificationConfiguration;
        private readonly INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher;
        private readonly INotificationEnqueuingService notificationEnqueuing;

        public PersonNotificationEmailSender(INotificationEnqueuingService notificationEnqueuing, IAllowedEmailAddressForPersonDispatcher allowedEmailAddressForPersonDispatcher, INotificationDocumentGeneratorDispatcher notificationDocumentGeneratorDispatcher,
            INotificationConfiguration notificationConfiguration)
        {
            this.allowedEmailAddressForPersonDispatcher = allowedEmailAddressForPersonDispatcher;
            this.notificationDocumentGeneratorDispatcher = notificationDocumentGeneratorDispatcher;
            this.notificationEnqueuing = notificationEnqueuing;
            this.notificationConfiguration = notificationConfiguration;
            // An empty starting list makes SendMessage run its own lookup when IsSendNeeded was
            // never called.
            AllowedEmailAddresses = new List<EmailAddress>();
        }

        private IEnumerable<EmailAddress> AllowedEmailAddresses { get; set; }

        /// <summary>
        /// This is the request whose lookup filled AllowedEmailAddresses. SendMessage compares it
        /// by reference, not by value.
        /// </summary>
        private NotificationRequest allowedEmailAddressesRequest;

        /// <summary>
        /// Each SendStatus this sender creates is labelled with this value.
        /// </summary>
        public string SendType => "email";
        
        public bool IsSendNeeded(NotificationRequest request)
        {
            // No permission or no HTML content means no send, and the stored address list is left
            // as it was; SendMessage looks it up again for another request.
            if (!request.Permissions.SendEmailIfConfigured || !NotificationRequest.IsHtmlContentAvailable(request))
            {
                return false;
            }
            Guid personUid = request.Details.NotificationRecipientIdentifier.PrmEntityBaseIdentifier.GetPersonUid();
            // The send group selects which lookup the dispatcher uses, and that choice sets which
            // block status rules apply.
            AllowedEmailAddresses = allowedEmailAddressForPersonDispatcher.AllowedEmailAddresses(request.Details.SendGroup, personUid);
            allowedEmailAddressesRequest = request;
            // The result is true only when at least one address passed the lookup's filters.
            return AllowedEmailAddresses.Any();
        }

        public IEnumerable<SendStatus> SendMessage(NotificationRequest request)
        {
            SendStatus sendTheMessage = new SendStatus(SendType);
            // Skips a second lookup when IsSendNeeded already filled the list for this request. The
            // lookup reruns when the list is empty or was filled for another request.
            if (!ReferenceEquals(allowedEmailAddressesRequest, request) || AllowedEmailAddresses is null || !AllowedEmailAddresses.Any())
            {
                bool isSendNeeded = IsSendNeeded(request);
                if (!isSendNeeded)
                {
                    // When no send is needed, a status carrying only the send type is returned,
                    // with no failure recorded.
                    return new List<SendStatus> {sendTheMessage};
                }
            }

            List<EmailAddress> toAddresses = CreateRecipientList();
            // Recipients are set before the checks below, so the failure statuses still show who
            // would have received the email.
            sendTheMessage.ToEmailAddresses = toAddresses;
            
            sendTheMessage.EmailSubject = request.Content.Subject;
            if (string.IsNullOrEmpty(request.Content.Subject))
            {
                NotificationLogger.Current.Info("PersonNotificationEmailSender - No Subject, Subject is required.");
                sendTheMessage.SentSendStatusFailure("No Subject for Email, Subject is required.", null);
                return new List<SendStatus> {sendTheMessage};
            }

            // Disabled email sending gives a failure status and not an exception.
            if (!notificationConfiguration.IsEmailSendingEnabled())
            {
                NotificationLogger.Current.Info("PersonNotificationEmailSender - Email Sending not Active.");
                sendTheMessage.SentSendStatusFailure("Email sending is not Active.", null);
                return new List<SendStatus> {sendTheMessage};
            }
            
            // Only NotificationServiceException is caught. The InvalidOperationException from
            // CreateHtmlContentToSend, or any other exception type, reaches the caller, while a
            // missing from address ends as an "Unable to Send" status.
            try
            {
                NotificationLogger.Current.Info("PersonNotificationEmailSender: SendMessage To: " + toAddresses.ItemsToString() + " - begin");
                
                string contentAsHtml = CreateHtmlContentToSend(request);

                EmailAddress fromAddress = GetFromAddress();
                SendViaNotificationSender(request, toAddresses, fromAddress, contentAsHtml, sendTheMessage);

                NotificationLogger.Current.Info("PersonNotificationEmailSender: SendMessage - done");
            }
            catch (NotificationServiceException e)
            {
                // just record that it was unable to send for any reason
                sendTheMessage.SentSendStatusFailure("Unable to Send", e.ToString());
            }
            
            return new List<SendStatus> {sendTheMessage};
        }
        
        private void SendViaNotificationSender(NotificationRequest request, List<EmailAddress> toAddresses, EmailAddress fromAddress, string contentAsHtml, SendStatus sendStatus)
        {
            // With an empty list nothing is enqueued and the status keeps no Result.
            if (!toAddresses.Any())
            {
                return;
            }

            EmailNotification emailNotification = new EmailNotification
            {
                To = toAddresses,
                From = fromAddress,
                HtmlContent = contentAsHtml,
                Subject = request.Content.Subject,
                Details = request.Details
            };

            // A failed result is kept in Result without SetQueued, so the caller can tell a queued
            // email from a rejected one.
            sendStatus.Result = notificationEnqueuing.SendEmail(emailNotification);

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
            // Generated HTML is used whenever it is non-empty. An empty or null result falls
            // through to the exception below.
            string contentAsHtml = notificationDocumentGeneratorDispatcher.Generate(NotificationDocumentationType.Html, request);
            if (!string.IsNullOrEmpty(contentAsHtml))
            {
                return contentAsHtml;
            }

            // Guid.Empty appears in the message only when there is no request to read the template
            // id from.
            Guid formattingTemplateUid = Guid.Empty;
            if (request != null)
            {
                formattingTemplateUid = request.Details.DocumentGenerationDetails.RtfFormattingTemplateId.FormattingTemplateUid;
            }

            throw new InvalidOperationException($"Unable to generate HTML Content for Email Message - Verify that Formatting Template {formattingTemplateUid} is defined and configured for Notifications.");
        }

        private EmailAddress GetFromAddress()
        {
            // An empty from address is logged and thrown as NotificationServiceException, which
            // SendMessage records as an "Unable to Send" failure.
            EmailAddress fromAddress = notificationConfiguration.GetEmailFromAddress();
            if (!string.IsNullOrEmpty(fromAddress.Email))
            {
                return fromAddress;
            }
            
            NotificationLogger.Current.Info("NotificationSenderService: Unable to send email - From Email Address is not configured or is invalid.");
            throw new NotificationServiceException("NotificationSenderService: Unable to send email - From Email Address is not configured or is invalid");
        }

    }
}

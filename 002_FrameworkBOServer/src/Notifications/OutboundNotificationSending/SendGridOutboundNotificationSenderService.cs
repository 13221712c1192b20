/*
 * Sends an email notification through the email service and reports the outcome to the
 * notification event callback handler. SendNotification builds an Email from the message's
 * EmailNotification payload. It sends it only when notificationPermissions allows sending;
 * otherwise it treats the email as sent without sending it. On a successful or skipped send it
 * logs, adds trace data to the message and calls NotifyClientThatEmailWasSent. On a failed
 * response it reports the failure to the handler and throws NotificationServiceException. When the
 * email service throws, it records trace data and rethrows without calling the handler.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.OutboundNotificationSending
{
    using Email = cyviRix.FrameworkBO.Services.Email.Models.Email;
    [InstanceType(InstanceId = "NotificationEmail", ClassName = nameof(SendGridOutboundNotificationSenderService))]
    public class SendGridOutboundNotificationSenderService : IOutboundNotificationSenderService
    {
        private readonly IEmailService emailService;
        private readonly INotificationEventLookup notificationEventLookup;
        private readonly INotificationPermissions notificationPermissions;

        /******************************Send Grid*************************************************/
        public SendGridOutboundNotificationSenderService(INotificationEventLookup notificationEventLookup, IEmailService emailService, INotificationPermissions notificationPermissions)
        {
            this.notificationEventLookup = notificationEventLookup;
            this.emailService = emailService;
            this.notificationPermissions = notificationPermissions;
        }
        
        public void SendNotification(OutboundNotificationMessage onm)
        {
            NotificationLogger.Current.Info($"SendGridOutboundNotificationSender: SendNotification TransmissionOutboundUid: {onm.Identifier.TransmissionOutboundUid} - Begin");
            EmailNotification emailNotification = onm.Payload.EmailNotification;
            // The response starts as a success with an empty message, so the skipped-send branch
            // goes on to report success to the callback handler.
            EmailSendResponse response = new EmailSendResponse
            {
                Result = new ActionResult {IsSuccess = true, IsCanceled = false, ResultMessage = string.Empty}
            };
            // CreateEmailToSend reads Details.SendGroup, so the payload's Details must be non-null
            // here.
            Email email = CreateEmailToSend(emailNotification);
            // details carries the provider's result message on failure or the not-enabled text on
            // a skipped send. summary is passed to the handler but never assigned, so it stays
            // null.
            string details = null;
            string summary = null;
            // When this returns false, no email goes to the email service, yet the callback
            // handler is still told the message was sent.
            if (notificationPermissions.SendingOfEmailEnabledIfTestDatabase())
            {
                try
                {
                    // The callback definition is passed to the email service as well as being used
                    // below to find the handler.
                    response = SendEmailUsingEmailService(email, emailNotification.Details.EventCallbackDefinition);
                }
                catch (System.Exception e)
                {
                    NotificationLogger.Current.Error(string.Format("(FAILED) Email Send Failed {0} To {1} Subject: {2}", email.From, CreateListOfEmailAddresses(email.To), email.Subject), e);
                    onm.AddTraceData("Email Send Exception", string.Format("From {0} To {1} at {2}", email.From, CreateListOfEmailAddresses(email.To), DateTime.Now) + Environment.NewLine + e.ToString());
                    // The rethrow leaves NotifyClientThatEmailWasSent uncalled, so the handler
                    // hears neither Sent nor SendFailure for an exception.
                    throw;
                }
                if (response.Result.IsSuccess)
                {
                    NotificationLogger.Current.Error(string.Format("(SUCCESS) Email Sent From {0} To {1} Subject: {2}", email.From, CreateListOfEmailAddresses(email.To), email.Subject));
                    onm.AddTraceData("Email Sent", string.Format("From {0} To {1} at {2}", email.From, CreateListOfEmailAddresses(email.To), DateTime.Now));
                }
                else
                {
                    details = response.Result.ResultMessage;
                    NotificationLogger.Current.Error(string.Format("(Failed) Email Send Failed {0} To {1} Subject: {2}", email.From, CreateListOfEmailAddresses(email.To), email.Subject) + Environment.NewLine + response.Result.ResultMessage + Environment.NewLine + response.ResponseRaw);
                    onm.AddTraceData("Email Send Failed", string.Format("From {0} To {1} at {2} {3}", email.From, CreateListOfEmailAddresses(email.To), DateTime.Now, response.Result.ResultMessage));
                    
                    // The handler is called here because the throw below skips the shared call at
                    // the end of the method. IsSuccess is false, so the handler gets SendFailure.
                    NotifyClientThatEmailWasSent(emailNotification, response, details, summary);
                    throw new NotificationServiceException("Email Send Failed " + response.Result.ResultMessage + " raw: " + response.ResponseRaw);
                }
            }
            else
            {
                // This text becomes the details passed with the default success response, so the
                // handler receives Sent with an explanation that nothing was sent.
                details = "Email sending for test database is not enabled in ListProductParameter";
                NotificationLogger.Current.Info(string.Format("Email sending is not enabled in ListProductParameter, treating as Sent From {0} To {1}", email.From, CreateListOfEmailAddresses(email.To)));
                onm.AddTraceData("Email sending is not enabled , treat as sent", string.Format("From {0} To {1} at {2}", email.From, CreateListOfEmailAddresses(email.To), DateTime.Now));
            }
            // This is reached only on a success or a skipped send, and the response is a success
            // in both cases, so this call always ends in Sent.
            NotifyClientThatEmailWasSent(emailNotification, response, details, summary);
            NotificationLogger.Current.Info($"SendGridOutboundNotificationSender: SendNotification TransmissionOutboundUid: {onm.Identifier.TransmissionOutboundUid} - Done");
            
        }

        /// <summary>
        /// Copies the payload's addressing and content fields into the email service's model one to
        /// one.
        /// </summary>
        private Email CreateEmailToSend(EmailNotification emailNotification)
        {
            return new Email
            {
                From = emailNotification.From,
                HtmlContent = emailNotification.HtmlContent,
                PlainTextContent = emailNotification.PlainTextContent,
                Subject = emailNotification.Subject,
                To = emailNotification.To,
                NotificationSendGroup = emailNotification.Details.SendGroup
            };
        }
        private EmailSendResponse SendEmailUsingEmailService(Email email, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            return emailService.Send(email, notificationEventCallbackDefinition);
        }

        /// <summary>
        /// Returns quietly, without calling any handler, when there are no Details, no callback
        /// definition, no callback args, or no handler registered for the definition.
        /// </summary>
        private void NotifyClientThatEmailWasSent(EmailNotification emailNotification, EmailSendResponse response, string details, string summary)
        {
            if (emailNotification.Details is null || emailNotification.Details.EventCallbackDefinition is null)
            {
                return;
            }
            NotificationEventCallbackArgs callbackArgs = emailNotification.Details.EventCallbackDefinition.CallbackArgs;
            if (callbackArgs is null ||  callbackArgs is null)
            {
                return;
            }
            // The reported recipients are the payload's full To list, whatever the outcome was for
            // each address.
            NotificationRecipients notificationRecipients = new NotificationRecipients
            {
                EmailAddresses = emailNotification.To
            };

            INotificationEventCallbackHandler callbackHandler = notificationEventLookup.GetHandler(emailNotification.Details.EventCallbackDefinition);
            if (callbackHandler is null)
            {
                return;
            }
            // The handler method is chosen by response.Result.IsSuccess, and details and summary
            // go through unchanged.
            if (response.Result.IsSuccess)
            {
                callbackHandler.Sent(callbackArgs, notificationRecipients, details, summary);
            }
            else
            {
                callbackHandler.SendFailure(callbackArgs, notificationRecipients, details, summary);
            }
        }
        /// <summary>
        /// Joins the addresses into one string for log and trace text only.
        /// </summary>
        private string CreateListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
        {
            return emailAddresses.ItemsToString();
        }
    }
}

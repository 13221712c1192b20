// ReSharper disable SuspiciousTypeConversion.Global
namespace cyviRix.FrameworkBO.Services.Notifications.OutboundNotificationSending
{
    using System;
    using System.Collections.Generic;

    using cyviRix.Framework.CustomAttributes;
    using cyviRix.Framework.Exceptions;
    using cyviRix.Framework.Util;
    using cyviRix.FrameworkBO.Repositories.Models;
    using cyviRix.FrameworkBO.Services.Email.Interfaces;
    using cyviRix.FrameworkBO.Services.Email.Models;
    using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
    using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;
    using cyviRix.FrameworkBO.Services.Notifications.Models;
    using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
    using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;

    using EmailAddress = cyviRix.FrameworkBO.Services.Email.Models.EmailAddress;
    using Email = cyviRix.FrameworkBO.Services.Email.Models.Email;
    using cyviRix.FrameworkBO.Repositories.Interfaces;

    /// <summary>
    /// Class to send Email Notification when it is time to send from the Outbound Queue
    /// </summary>
    [InstanceType(ClassName = nameof(SendGridOutboundNotificationSenderService), InstanceId = "NotificationEmail")]
    public class SendGridOutboundNotificationSenderService : IOutboundNotificationSenderService
    {
        /// <summary>
        /// Service used to send emails
        /// </summary>
        private readonly IEmailService emailService;

        /// <summary>
        /// Lookup for the NotificationEventCallbackDefinitions
        /// </summary>
        private readonly INotificationEventLookup notificationEventLookup;

        /// <summary>
        /// Checks whether we are allowed to send emails or sms on this database
        /// </summary>
        private readonly INotificationPermissions notificationPermissions;

        /// <summary>
        ///  Initializes a new instance of the <see cref="SendGridOutboundNotificationSenderService"/> class.
        /// </summary>
        /// <param name="notificationEventLookup">
        /// The notification event lookup.
        /// </param>
        /// <param name="emailService">
        /// The email service.
        /// </param>
        /// <param name="notificationPermissions">
        /// The notificationPermissions
        /// </param>
        public SendGridOutboundNotificationSenderService(
            INotificationEventLookup notificationEventLookup, 
            IEmailService emailService, 
            INotificationPermissions notificationPermissions)
        {
            // The three dependencies are only stored; lookups and calls happen per send in
            // SendNotification.
            this.notificationEventLookup = notificationEventLookup;
            this.emailService = emailService;
            this.notificationPermissions = notificationPermissions;
        }

        /// <summary>
        /// Method to send outbound message
        /// </summary>
        /// <param name="onm">The onm.</param>
        public void SendNotification(OutboundNotificationMessage onm)
        {
            NotificationLogger.Current.Info($"SendGridOutboundNotificationSender: SendNotification TransmissionOutboundUid: {onm.Identifier.TransmissionOutboundUid} - Begin");

            // All content for the email comes from the EmailNotification in the message payload.
            var emailNotification = onm.Payload.EmailNotification;

            // Starts as a successful result, so when sending is disabled the callback below still
            // sees IsSuccess true and reports the email as sent; when sending is enabled, the
            // email service's response replaces this value.
            var response = new EmailSendResponse
                               {
                                   Result = new Framework.Interfaces.ActionResult
                                                {
                                                    IsSuccess = true, 
                                                    IsCanceled = false, 
                                                    ResultMessage = string.Empty
                                                }
                               };
            // The Email is built before the permission check, so the From and To values used in
            // the log and trace lines are available on every path.
            var email = this.CreateEmailToSend(emailNotification);
            // Both start null; only the failure branch and the disabled-sending branch set
            // responseSummary, and responseDetails stays null on every path shown.
            string responseSummary = null;
            string responseDetails = null;

            // The permission check chooses between a real send and a simulated one; when it
            // returns false, nothing is sent and the message is treated as sent.
            if (notificationPermissions.SendingOfEmailEnabledIfTestDatabase())
            {
                try
                {
                    // Passes the callback definition to the email service together with the email;
                    // the same definition is later used to look up the handler.
                    response = this.SendEmailUsingEmailService(email, emailNotification.Details.EventCallbackDefinition);
                }
                catch (Exception ex)
                {
                    NotificationLogger.Current.Error(
                        $"(FAILED) Email Send Failed {email.From} To {CreateListOfEmailAddresses(email.To)}",
                        ex);
                    // Records the exception on the message's trace before rethrowing, so the
                    // failure is kept on the message as well as in the log.
                    onm.AddTraceData(
                        "Email Send Exception",
                        $"From {email.From} To {CreateListOfEmailAddresses(email.To)} at {DateTime.Now}" + Environment.NewLine + ex);
                    // An exception from the email service skips the callback entirely: neither
                    // Sent nor SendFailure is called on this path.
                    throw;
                }

                // The service can return a result without throwing; IsSuccess decides whether the
                // send is recorded as done or turned into an exception.
                if (response.Result.IsSuccess)
                {
                    NotificationLogger.Current.Error($"(SUCCESS) Email Sent From {email.From} To {CreateListOfEmailAddresses(email.To)}");
                    // The trace line records the sender, the recipients and the local time of the
                    // successful send.
                    onm.AddTraceData("Email Sent", $"From {email.From} To {CreateListOfEmailAddresses(email.To)} at {DateTime.Now}");
                }
                else
                {
                    // The result message becomes the summary text passed to the callback handler.
                    responseSummary = response.Result.ResultMessage;
                    NotificationLogger.Current.Error(
                        $"(Failed) Email Send Failed {email.From} To {CreateListOfEmailAddresses(email.To)}" + Environment.NewLine
                        + response.Result.ResultMessage + Environment.NewLine + response.ResponseRaw);
                    onm.AddTraceData("Email Send Failed", $"From {email.From} To {CreateListOfEmailAddresses(email.To)} at {DateTime.Now} {response.Result.ResultMessage}");
                    // The handler is notified here because the throw on the next line stops the
                    // method before the notification at its end; with IsSuccess false, the handler
                    // receives SendFailure.
                    this.NotifyClientThatEmailWasSent(emailNotification, response, responseSummary, responseDetails);
                    // The exception message carries both the result message and the raw service
                    // response, so the cause stays with the error.
                    throw new NotificationServiceException("Email Send Failed " + response.Result.ResultMessage + " raw: " + response.ResponseRaw);
                }
            }
            else
            {
                // This text reaches the callback handler and tells it the email was only treated
                // as sent.
                responseSummary = "Email sending for test database is not enabled in ListProductParameter";
                NotificationLogger.Current.Info($"Email sending is not enabled in ListProductParameter, treating as Sent From {email.From} To {CreateListOfEmailAddresses(email.To)}");
                onm.AddTraceData("Email sending is not enabled , treat as sent", $"From {email.From} To {CreateListOfEmailAddresses(email.To)} at {DateTime.Now}");
            }

            // Reached after a successful send or when sending is disabled; in both cases
            // response.Result.IsSuccess is true, so the handler's Sent method is called.
            this.NotifyClientThatEmailWasSent(emailNotification, response, responseSummary, responseDetails);
        }

        /// <summary>
        /// Method to translate from <see cref="EmailNotification"/> queued to configured email service friendly <see cref="Email"/>
        /// </summary>
        private Email CreateEmailToSend(EmailNotification emailNotification)
        {
            // Copies the addresses, both content versions, the subject and the send group from the
            // queued notification; Details must be non-null here, since SendGroup is read from it.
            var email = new Email
                            {
                                From = emailNotification.From,
                                HtmlContent = emailNotification.HtmlContent,
                                PlainTextContent = emailNotification.PlainTextContent,
                                Subject = emailNotification.Subject,
                                To = emailNotification.To,
                                NotificationSendGroup = emailNotification.Details.SendGroup
                            };

            return email;
        }

        /// <summary>
        /// call email service to send email
        /// </summary>
        /// <param name="email"> the email to send </param>
        private EmailSendResponse SendEmailUsingEmailService(Email email, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            // Returns whatever the email service reports; exceptions from the service propagate to
            // the catch block in SendNotification.
            return this.emailService.Send(email, notificationEventCallbackDefinition);
        }

        /// <summary>
        /// Notify the the Client application about the send status.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        /// <param name="emailNotification">
        /// The email notification.
        /// </param>
        /// <param name="summary">
        /// The summary. (Short Description)
        /// </param>
        /// <param name="details">
        /// The details. (Long Description, maybe stack trace)
        /// </param>
        private void NotifyClientThatEmailWasSent(
            EmailNotification emailNotification,
            EmailSendResponse response, 
            string details, 
            string summary)
        {
            // Without Details or a callback definition there is no one to notify, so the method
            // returns quietly.
            if (emailNotification.Details == null || emailNotification.Details.EventCallbackDefinition == null)
            {
                return;
            }

            var args = emailNotification.Details.EventCallbackDefinition.CallbackArgs;
            // A definition without CallbackArgs is also skipped, so the handler is looked up only
            // when it would receive arguments.
            if (args == null)
            {
                return;
            }

            // The recipients passed to the handler are the same To addresses the email was built
            // with.
            var notificationRecipients = new NotificationRecipients
                                        {
                                            EmailAddresses = emailNotification.To
                                        };

            // The event lookup resolves the handler from the callback definition stored on the
            // notification.
            var handler = this.notificationEventLookup.GetHandler(emailNotification.Details.EventCallbackDefinition);
            // IsSuccess picks between Sent and SendFailure; both get the same arguments,
            // recipients and texts.
            if (response.Result.IsSuccess)
            {
                handler.Sent(args, notificationRecipients, details, summary);
            }
            else
            {
                handler.SendFailure(args, notificationRecipients, details, summary);
            }
        }

        #region INTERFACE/BASE METHODS

        /// <summary>
        /// Method to create a string of the email addresses used for logging
        /// </summary>
        /// <param name="emailAddresses"> the list of email addresses </param>
        private string CreateListOfEmailAddresses(IEnumerable<EmailAddress> emailAddresses)
        {
            // Joins the addresses into one string for log and trace messages; how each address is
            // rendered is left to ItemsToString.
            return emailAddresses.ItemsToString();
        }

        #endregion
    }
}

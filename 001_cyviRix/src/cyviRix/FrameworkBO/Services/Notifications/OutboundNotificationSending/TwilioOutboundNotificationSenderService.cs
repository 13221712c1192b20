/*
 * Sends one queued SMS notification through the SMS service, or simulates the send when the
 * permission check returns false. SendNotification builds an SMSMessage from the payload and
 * validates it. It then fills in the key and client identifiers from the SMS configuration, sends
 * the message, and saves the response through the database context provider. Finally it records
 * the outcome on the message's trace. Validation failures, service failures and exceptions all end
 * in an exception; only the successful or simulated paths reach the callback handler, which is
 * always told the message was sent.
 */
namespace cyviRix.FrameworkBO.Services.Notifications.OutboundNotificationSending
{
    using System;

    using global::FrameworkBO.MobileNeo;

    using cyviRix.Framework.CustomAttributes;
    using cyviRix.Framework.Exceptions;
    using cyviRix.Framework.Types;
    using cyviRix.FrameworkBO.Repositories.Models;
    using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
    using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;
    using cyviRix.FrameworkBO.Util.Notifications.NotificationLogging;
    using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
    using cyviRix.FrameworkBO.Util.Notifications.Twilio;
    using cyviRix.FrameworkBO.Util.SMSServices;

    using Framework.Interfaces;
    using cyviRix.FrameworkBO.Services.Notifications.Models;
    using cyviRix.FrameworkBO.Repositories.Interfaces;

    /// <summary>
    /// Class to send Sms Messages Notification when it is time to send from the Outbound Queue
    /// </summary>
    [InstanceType(ClassName = nameof(TwilioOutboundNotificationSenderService), InstanceId = "NotificationSmsMessage")]
    public class TwilioOutboundNotificationSenderService : IOutboundNotificationSenderService
    {
        /// <summary>
        /// Lookup for the NotificationEventCallbackDefinitions
        /// </summary>
        private readonly INotificationEventLookup notificationEventLookup;

        /// <summary>
        /// Service used to send sms
        /// </summary>
        private readonly ISMSService smsService;
        /// <summary>
        /// Checks whether we are allowed to send emails or sms on this database
        /// </summary>
        private readonly INotificationPermissions notificationPermissions;

        /// <summary>
        /// Supplies the context used to save the send response and passed to the callback step.
        /// </summary>
        private readonly IDBContextProvider dbContextProvider;

        private readonly ISMSIntegrationPartnerRepository smsIntegrationPartnerRepository;

        /// <summary>
        /// Provides the API key and the client identifiers applied to each message just before it
        /// is sent.
        /// </summary>
        private readonly ISMSConfigurationService smsConfigurationService;
        /// <summary>
        ///  Initializes a new instance of the <see cref="TwilioOutboundNotificationSenderService"/> class.
        /// </summary>
        /// <param name="notificationEventLookup">
        /// The notification event lookup.
        /// </param>
        /// <param name="smsService">
        /// The sms service.
        /// </param>
        /// <param name="notificationPermissions">
        /// The notificationPermissions
        /// </param>
        public TwilioOutboundNotificationSenderService(
            INotificationEventLookup notificationEventLookup,
            ISMSService smsService,
            INotificationPermissions notificationPermissions, 
            IDBContextProvider dbContextProvider, 
            ISMSIntegrationPartnerRepository smsIntegrationPartnerRepository, 
            ISMSConfigurationService smsConfigurationService)
        {
            // Dependencies are only stored; the configuration values are read later, per send.
            this.notificationEventLookup = notificationEventLookup;
            this.smsService = smsService;
            this.notificationPermissions = notificationPermissions;
            this.dbContextProvider = dbContextProvider;
            this.smsIntegrationPartnerRepository = smsIntegrationPartnerRepository;
            this.smsConfigurationService = smsConfigurationService;
        }

        /// <summary>
        /// Method to send outbound message
        /// </summary>
        /// <param name="onm">The onm.</param>
        public void SendNotification(OutboundNotificationMessage onm)
        {
            NotificationLogger.Current.Info("TwilioOutboundNotificationSender: SendNotification - Begin");

            // Stays null on a real send and is set only when sending is disabled, so the handler
            // receives details only in the simulated case.
            string responseSummary = null;
            var smsNotification = onm.Payload.SmsMessageNotification;
            // The message is built before the permission check, so the sender and recipient
            // numbers can appear in logs on both paths; its client identifiers stay null until a
            // real send fills them.
            var smsMessage = this.CreateSmsMessageToSend(smsNotification);

            if (this.notificationPermissions.SendingOfSmsMessageEnabledIfTestDatabase())
            {
                SMSSendResponse response;

                try
                {
                    // Validation runs first and its response is kept; a failed validation skips
                    // the service call and is reported by the failure branch below as an SMS send
                    // failure.
                    response = smsMessage.ValidateSMSMessageAsResponse();

                    if (response.IsSuccess)
                    {
                        // Only a valid message reaches the service, and the service's response
                        // replaces the validation response.
                        response = this.SendSmsMessageUsingSmsService(smsMessage, smsNotification.Details.EventCallbackDefinition);
                        // Saving happens right after the service call and before IsSuccess is
                        // checked, so an unsuccessful service response is saved as well.
                        response.Save(this.dbContextProvider, smsNotification.Details.EventCallbackDefinition);
                    }
                }
                catch (Exception ex)
                {
                    NotificationLogger.Current.Error("SMS Message Send Failed " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To, ex);
                    onm.AddTraceData(
                        "SMS Message Send Exception",
                        $"From {smsMessage.AlphanumericSenderID} To {smsMessage.To} at {DateTime.Now}" + Environment.NewLine + ex);
                    // The bare throw keeps the original exception; no callback is made on this
                    // path.
                    throw;
                }

                // response is definitely assigned here because the catch block always rethrows; it
                // holds either the failed validation result or the service result.
                if (response.IsSuccess)
                {
                    NotificationLogger.Current.Error("SMS Message Sent " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To);
                    onm.AddTraceData("SMS Message Sent", $"From {smsMessage.AlphanumericSenderID} To {smsMessage.To} at {DateTime.Now}");
                }
                else
                {
                    NotificationLogger.Current.Error("SMS Message Send Failed " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To + Environment.NewLine + response.ResponseRaw);
                    onm.AddTraceData("SMS Message Send Failed", $"From {smsMessage.AlphanumericSenderID} To {smsMessage.To} at {DateTime.Now}");
                    // Throwing ends the method before the callback, so the handler is never told
                    // of a failed send.
                    throw new NotificationServiceException("SMS Send Failed " + response.ResponseRaw);
                }
            }
            else
            {
                // This text becomes the details the callback handler receives for a simulated
                // send.
                responseSummary = "SMS Message sending for test database is not enabled in ListProductParameter";
                NotificationLogger.Current.Info("SMS Message sending is not enabled in ListProductParameter, treating as Sent From " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To);
                onm.AddTraceData("SMS Message sending is not enabled , treat as sent", $"From {smsMessage.AlphanumericSenderID} To {smsMessage.To} at {DateTime.Now}");
            }

            // Reached only after a successful or simulated send.
            this.NotifyClientThatSmsMessageWasSent(this.dbContextProvider.DBContext, smsNotification, responseSummary);
        }

        /// <summary>
        /// Method to translate from <see cref="SmsMessageNotification"/> queued to configured Sms service friendly <see cref="SMSMessage"/>
        /// </summary>
        private SMSMessage CreateSmsMessageToSend(SmsMessageNotification smsNotification)
        {
            // PatientUid comes from the recipient identifier and is converted to a string;
            // ClientId and NorsaviaClientId start null and are filled in only by
            // SendSmsMessageUsingSmsService.
            var smsMessage = new SMSMessage
            {
                Body = smsNotification.PlainTextContent,
                To = smsNotification.ToPhoneNumber,
                From = smsNotification.SendingPhoneNumber,
                PatientUid = smsNotification.Details.NotificationRecipientIdentifier.GetPatientUid().ToString(),
                ClientId = null,
                NorsaviaClientId = null
            };

            return smsMessage;
        }

        /// <summary>
        /// call sms service to send sms message
        /// </summary>
        /// <returns>http response</returns>
        private SMSSendResponse SendSmsMessageUsingSmsService(SMSMessage smsMessage, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            SMSSendResponse response;

            var accountId = smsIntegrationPartnerRepository.AccountID;
            // The API key and both client identifiers are read from the configuration service on
            // every send rather than at construction.
            smsService.AuthKey = smsConfigurationService.ApiKey;
            smsMessage.NorsaviaClientId = smsConfigurationService.NorsaviaClientId;
            smsMessage.ClientId = smsConfigurationService.RegistrationCustomerNumber();
            
            var response2 = this.smsService.SendSMS(smsMessage, notificationEventCallbackDefinition);
            // Wait blocks the calling thread until the asynchronous send completes; a faulted task
            // throws an AggregateException here, which the catch in SendNotification logs and
            // rethrows.
            response2.Wait();
            response = response2.Result;
            return response;
        }

        /// <summary>
        /// Notify the the Client application about the send status.
        /// </summary>
        /// <param name="dbContext">
        /// The database context.
        /// </param>
        /// <param name="notification">
        /// The sms message notification.
        /// </param>
        /// <param name="details">
        /// The details. (Long Description, maybe stack trace)
        /// </param>
        private void NotifyClientThatSmsMessageWasSent(
            IDBContext dbContext,
            SmsMessageNotification notification, 
            string details)
        {
            // With no Details or no callback definition there is no handler to call, so the method
            // returns.
            if (notification.Details == null || notification.Details.EventCallbackDefinition == null)
            {
                return;
            }

            var args = notification.Details.EventCallbackDefinition.CallbackArgs;
            // A definition without CallbackArgs is skipped before the handler lookup.
            if (args == null)
            {
                return;
            }

            // The single destination number is wrapped in a list because the recipients object
            // carries phone numbers as a list.
            var notificationRecipients = new NotificationRecipients
                                             {
                                                 PhoneNumbers =
                                                     new System.Collections.Generic.List<string>
                                                         {
                                                             notification.ToPhoneNumber
                                                         }
                                             };

            var handler = this.notificationEventLookup.GetHandler(notification.Details.EventCallbackDefinition);
            // Only Sent is called, with a fixed summary, since failures throw before this method
            // is reached.
            handler.Sent(args, notificationRecipients, details, "Notification sent");             
        }
    }
}

/*
 * Delivers one outbound SMS notification. It turns the payload into an SMS message, checks the SMS
 * sending permission, validates the message, sends it through the SMS service and records the
 * response in send history, and finally fires the Sent callback of the notification's event
 * handler. Each outcome is logged and added to the trace data of the outbound message. A failed
 * validation, a failed send or any exception ends the call with an exception, so Sent runs only
 * after a successful send or when sending is switched off and the message is treated as sent.
 */
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces;
using SMSMessage = cyviRix.FrameworkBO.Util.SMSServices.SMSMessage;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Types;
using System;
using cyviRix.FrameworkBO.ServerLogging.NotificationLogging;
using cyviRix.FrameworkBO.Util.Notifications.Twilio;

namespace FrameworkBO.Server.Notifications.OutboundNotificationSending
{
    [InstanceType(ClassName="TwilioOutboundNotificationSenderService", InstanceId="NotificationSmsMessage")]
    public class TwilioOutboundNotificationSenderService : IOutboundNotificationSenderService
    {
        private readonly INotificationEventLookup notificationEventLookup;
        private readonly cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces.ISMSService smsService;
        private readonly INotificationPermissions notificationPermissions;
        private readonly IAppServerDbContext appServerDbContext;
        private readonly ISMSIntegrationPartnerRepository smsIntegrationPartnerRepository;
        private readonly ISMSConfigurationService smsConfigurationService;
        private readonly ISMSSendHistoryRepository smsSendHistoryRepository;

        // ############################################################
        public TwilioOutboundNotificationSenderService
        (
            INotificationEventLookup notificationEventLookup,
            cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces.ISMSService smsService, 
            INotificationPermissions notificationPermissions,
            IAppServerDbContext appServerDbContext,
            ISMSIntegrationPartnerRepository smsIntegrationPartnerRepository,
            ISMSConfigurationService smsConfigurationService,
            ISMSSendHistoryRepository smsSendHistoryRepository
        )
        {
            this.notificationEventLookup = notificationEventLookup;
            this.smsService = smsService;
            this.notificationPermissions = notificationPermissions;
            this.appServerDbContext = appServerDbContext;
            this.smsIntegrationPartnerRepository = smsIntegrationPartnerRepository;
            this.smsConfigurationService = smsConfigurationService;
            this.smsSendHistoryRepository = smsSendHistoryRepository;
        }

        // ############################################################
        public void SendNotification(OutboundNotificationMessage onm) 
        {
            NotificationLogger.Current.Info("TwilioOutboundNotificationSender: SendNotification - Begin");
           
            // Stays null when a message is really sent; only the permission-off branch fills it,
            // and it becomes the details text of the Sent callback.
            string smsMessageSenderNote = null;
            SmsMessageNotification smsMessageNotification = onm.Payload.SmsMessageNotification;

            var smsMessage = CreateSmsMessageToSend(smsMessageNotification);

            // When this check returns false, no SMS goes out, yet the flow still ends by notifying
            // the handler as if the message had been sent.
            if (notificationPermissions.SendingOfSmsMessageEnabledIfTestDatabase())
            {
                SMSSendResponse response;
                try {
                    // Validation runs first and its response is reused, so an invalid message
                    // never reaches the SMS service or send history and falls into the failure
                    // branch below.
                    response = smsMessage.ValidateSMSMessageAsResponse();
                    if (response.IsSuccess) {
                        response = SendSmsMessageUsingSmsService(smsMessage, smsMessageNotification.Details.EventCallbackDefinition);
                        // History is written only for responses from an actual send attempt,
                        // whether or not that send succeeded.
                        SaveResponse(response, smsMessageNotification.Details.EventCallbackDefinition);
                    }
                }
                catch(Exception e) {
                    NotificationLogger.Current.Error("SMS Message Send Failed " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To, e);
                    onm.AddTraceData("SMS Message Send Exception", 
                            string.Format("From {0} To {1} at {2}", smsMessage.AlphanumericSenderID, smsMessage.To, DateTime.Now) + Environment.NewLine + e.ToString());
                    throw;
                }

                if (response.IsSuccess)
                {
                    NotificationLogger.Current.Error("SMS Message Sent " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To);
                    onm.AddTraceData("SMS Message Sent",
                            string.Format("From {0} To {1} at {2}", smsMessage.AlphanumericSenderID, smsMessage.To, DateTime.Now));
                }
                else
                {
                    NotificationLogger.Current.Error("SMS Message Send Failed " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To + Environment.NewLine + response.ResponseRaw);
                    onm.AddTraceData("SMS Message Send Failed",
                            string.Format("From {0} To {1} at {2}", smsMessage.AlphanumericSenderID, smsMessage.To, DateTime.Now));
                    // Raised after tracing, so a rejected message, whether rejected by validation
                    // or by the provider, reaches the caller with the raw response text.
                    throw new NotificationServiceException("SMS Send Failed " + response.ResponseRaw);
                }
            }
            else
            {
                smsMessageSenderNote = "SMS Message sending for test database is not enabled in ListProductParameter";
                NotificationLogger.Current.Info("SMS Message sending is not enabled in ListProductParameter, treating as Sent From " + smsMessage.AlphanumericSenderID + " To " + smsMessage.To);
                onm.AddTraceData("SMS Message sending is not enabled , treat as sent",
                        string.Format("From {0} To {1} at {2}",
                        smsMessage.AlphanumericSenderID,
                        smsMessage.To,
                        DateTime.Now));
            }

            // Reached only after a successful send or on the permission-off branch, because every
            // failure above throws.
            NotifyClientThatSmsMessageWasSent(appServerDbContext.DBContext, smsMessageNotification, smsMessageSenderNote);
        }


        // ##################################################
        public Guid? SaveResponse(SMSSendResponse response, NotificationEventCallbackDefinition onm)
        {
            // Fills any required fields the provider left unset before the repository takes the
            // response.
            response.InitializeUnsetRequiredFields();
            // The repository keeps state between these calls: ConsumeSMSHistory takes in the
            // response and the callback definition, and CreateSMSHistory then builds the record
            // from them with no arguments and returns its id or null, so the two calls must stay
            // in this order.
            smsSendHistoryRepository.ConsumeSMSHistory(response, onm);

            return smsSendHistoryRepository.CreateSMSHistory();
        }

        // ################################################
        private SMSMessage CreateSmsMessageToSend(SmsMessageNotification smsNotification) {
            // ClientId and NorsaviaClientId start null and are filled just before sending;
            // PatientUid comes from the recipient identifier as a string.
            return new SMSMessage
            {
                Body = smsNotification.PlainTextContent,
                To = smsNotification.ToPhoneNumber,
                From = smsNotification.SendingPhoneNumber,
                PatientUid = smsNotification.Details.NotificationRecipientIdentifier.GetPatientUid().ToString(),
                ClientId = null,
                NorsaviaClientId = null
            };
        }

        // ##################################################################
        private SMSSendResponse SendSmsMessageUsingSmsService(SMSMessage smsMessage, NotificationEventCallbackDefinition notificationEventCallbackDefinition)
        {
            var accountSid = smsIntegrationPartnerRepository.AccountID;
            // Sets the key on the injected service instance itself, so that instance keeps
            // whatever key the most recent send assigned.
            smsService.AuthKey = smsConfigurationService.ApiKey;

            smsMessage.NorsaviaClientId = smsConfigurationService.NorsaviaClientId;
            smsMessage.ClientId = smsConfigurationService.RegistrationCustomerNumber();

            var responseTask = smsService.SendSMS(smsMessage, notificationEventCallbackDefinition);
            // Blocks the calling thread until the send completes; a faulted task throws
            // AggregateException here.
            responseTask.Wait();

            return responseTask.Result;
        }

        // ######################################################################
        private void NotifyClientThatSmsMessageWasSent(IDBContext dbContext, SmsMessageNotification notification, string details)
        {
            // If the details or the callback definition are missing, there is no handler to
            // notify, so the method returns without doing anything.
            if((notification.Details == null) || 
               (notification.Details.EventCallbackDefinition == null) 
               )
            {
                return;
            }
            var callbackEventArgs = notification.Details.EventCallbackDefinition.CallbackArgs;
            // Callback arguments are required too; without them the handler is never looked up.
            if (callbackEventArgs == null) {
                return;
            }

            // The recipients list holds only the single destination number of this SMS.
            NotificationRecipients recipients = new NotificationRecipients{PhoneNumbers = new System.Collections.Generic.List<string>{notification.ToPhoneNumber}};

            // The handler is resolved from the callback definition on each call, and details is
            // null after a real send or holds the permission note when sending was off.
            notificationEventLookup.GetHandler(notification.Details.EventCallbackDefinition).Sent(callbackEventArgs, recipients, details);
        }
    }
}

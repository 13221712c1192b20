/*
 * Turns an SMS reply or status into a notification callback dispatch. The callback's Aqn and its
 * JSON arguments are resolved into a NotificationEventCallbackDefinition. Dispatch args carrying
 * the status, a single phone recipient and the current time then go through the injected event
 * dispatcher. SetNotification caches the first definition it builds, and every later Process call
 * on the same instance reuses it whatever Aqn and Args are passed. The text overload of Process
 * maps opt-out keywords such as STOP to Unsubscribe and opt-in keywords such as START to
 * Group_Resubscribe, and everything else to Processed, before the status overload dispatches.
 */
using System;
using Newtonsoft.Json;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
    /// <summary>
    /// This class implements the ISMSResponseService. It interprets SMS responses and dispatches the status based notification callback.
    /// </summary>
    public class SMSResponseService : ISMSResponseService, global::FrameworkBO.Server.SMSMessaging.SMSServices.ISMSResponseService
    {
        public INotificationEventDispatch _notificationEventDispatch;
        public INotificationGlobalEventDispatch _notificationGlobalEventDispatch;
        public NotificationEventCallbackDefinition _NotificationEventCallbackDefinition;
        public NotificationRecipients _NotificationRecipients;
       
        public SMSResponseService(INotificationEventDispatch notificationEventDispatch, INotificationGlobalEventDispatch notificationGlobalEventDispatch)
        {
            _notificationGlobalEventDispatch = notificationGlobalEventDispatch;
            _notificationEventDispatch = notificationEventDispatch;
            _NotificationEventCallbackDefinition = null;
            _NotificationRecipients = null;
        }
        /// <summary>
        /// A cached definition wins even when the inputs are empty. Otherwise, an empty Args or
        /// Aqn, or Args that do not deserialize, give null and cache nothing, so a later call can
        /// still succeed.
        /// </summary>
        public NotificationEventCallbackDefinition SetNotification(string Aqn, string Args)
        {
            if (_NotificationEventCallbackDefinition != null)
            {
                return _NotificationEventCallbackDefinition;
            }

            if (String.IsNullOrEmpty(Args))
            {
                return null;
            }

            if (String.IsNullOrEmpty(Aqn))
            {
                return null;
            }

            NotificationEventCallbackArgs eventCallbackDefinition = CreateCallbackArgs(Args);
            if (eventCallbackDefinition == null)
            {
                return null;
            }
            _NotificationEventCallbackDefinition = new NotificationEventCallbackDefinition()
            {
                CallbackArgs = eventCallbackDefinition,
                CallbackAqn = Aqn
            };

            return _NotificationEventCallbackDefinition;
        }
        public bool Process(string Aqn, string Args, string Recipient, EmailStatusEnum smsStatus)
        {
            // With no definition nothing is dispatched.
            NotificationEventCallbackDefinition callbackDefinition = SetNotification(Aqn, Args);
            if (callbackDefinition == null)
            {
                return false;
            }
           
            // Every call replaces the recipients field with a fresh list holding only this
            // recipient.
            _NotificationRecipients = new NotificationRecipients();
            _NotificationRecipients.PhoneNumbers.Add(Recipient);

            // Passes DateTime.Now explicitly, so the null-time default inside
            // InvokeStatusBasedCallback is not used from here.
            InvokeStatusBasedCallback(callbackDefinition, _NotificationRecipients, smsStatus, DateTime.Now, "reason");

            return false;
        }
        /// <summary>
        /// Matching is exact after trimming and upper-casing, so " stop " counts as STOP while
        /// "stop please" becomes Processed. A null ResponseBodyText throws at Trim.
        /// </summary>
        public bool Process(string Aqn, string Args,  string Recipient, string ResponseBodyText)
        {
            EmailStatusEnum emailStatusEnum = EmailStatusEnum.Processed;

            // we don't want case sensitivity
            ResponseBodyText = ResponseBodyText.Trim();
            string SMSText = ResponseBodyText.ToUpper().Trim();

            if (SMSText == "STOP" || SMSText == "STOPALL" || SMSText == "UNSUBSCRIBE" || SMSText == "CANCEL" || SMSText == "END" || SMSText == "QUIT")
            {
                emailStatusEnum = EmailStatusEnum.Unsubscribe;
            }
            else if (SMSText == "START" || SMSText == "SUBSCRIBE" || SMSText == "YES" || SMSText == "UNSTOP")
            {
                emailStatusEnum = EmailStatusEnum.Group_Resubscribe;
            }
            else
            {
                emailStatusEnum = EmailStatusEnum.Processed;
            }
          
            return Process(Aqn, Args, Recipient, emailStatusEnum);
        }
      
        /// <summary>
        /// Invalid JSON and the JSON literal null both give null, because any exception from
        /// deserialization is caught.
        /// </summary>
        private NotificationEventCallbackArgs CreateCallbackArgs(string listenerArgs)
        {
            /* Deserialize Callback Arguments */
            NotificationEventCallbackArgs DeserializedArgs = null;
            try
            {
                DeserializedArgs = JsonConvert.DeserializeObject<NotificationEventCallbackArgs>(listenerArgs);

                return DeserializedArgs;
             
            }
            catch
            {

            }
            return DeserializedArgs;

         }
        /// <summary>
        /// A null processedTime falls back to the current local time. Status, recipients, time and
        /// reason travel in NotificationEventDispatchArgs to the per-event dispatcher.
        /// </summary>
        private void InvokeStatusBasedCallback(NotificationEventCallbackDefinition eventCallbackDefintion, NotificationRecipients notificationRecipients, EmailStatusEnum emailStatus, DateTime? processedTime, string reason)
        {
            DateTime dt = processedTime ?? DateTime.Now;
            var onmEventArgs = new NotificationEventDispatchArgs()
            {
                EmailStatus = emailStatus,
                NotificationRecipients = notificationRecipients,  
                ProcessedTime = dt,
                Reason = reason
            };
          
            _notificationEventDispatch.Dispatch(eventCallbackDefintion, onmEventArgs);
        }
    }
}

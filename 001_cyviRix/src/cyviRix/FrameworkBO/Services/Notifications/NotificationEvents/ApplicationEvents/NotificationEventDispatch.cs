/*
 * Routes one email status event to the application callback handler named by a callback
 * definition. The public Dispatch drops the event when the definition or its callback identifier
 * or arguments are missing, or when the lookup yields no handler. The private overload fixes the
 * processed time once and then maps the EmailStatusEnum value to exactly one handler method. A
 * status with no case calls nothing.
 */
using System;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.ApplicationEvents
{
    public class NotificationEventDispatch : INotificationEventDispatch
    {
        /// <summary>
        /// Resolves a callback definition to its handler instance; it is supplied through the
        /// constructor.
        /// </summary>
        private readonly INotificationEventLookup notificationEventLookup;

        public NotificationEventDispatch(INotificationEventLookup notificationEventLookup)
        {
            this.notificationEventLookup = notificationEventLookup;
        }

        public void Dispatch(NotificationEventCallbackDefinition eventCallbackDefinition, NotificationEventDispatchArgs dispatchArgs)
        {
            // A missing CallbackAqn or CallbackArgs ends the call silently instead of throwing, so
            // an event with no registered callback is simply ignored.
            if (eventCallbackDefinition == null || eventCallbackDefinition.CallbackAqn == null || eventCallbackDefinition.CallbackArgs == null)
            {
                return;
            }

            // The lookup may return null, which gets the same silent treatment as a missing
            // definition.
            INotificationEventCallbackHandler eventHandler = notificationEventLookup.GetHandler(eventCallbackDefinition);

            if (eventHandler == null)
            {
                return;
            }

            Dispatch(eventHandler, eventCallbackDefinition.CallbackArgs, dispatchArgs);
        }

        private void Dispatch(INotificationEventCallbackHandler eventHandler, NotificationEventCallbackArgs callbackArgs, NotificationEventDispatchArgs dispatchArgs)
        {
            // Every handler method gets the same timestamp: the event's own time when present,
            // otherwise the local clock at dispatch.
            DateTime processedTime = dispatchArgs.ProcessedTime ?? DateTime.Now;

            // Only these eight statuses are routed; for any other value the switch matches no case
            // and the handler is not called.
            switch (dispatchArgs.EmailStatus)
            {
                case EmailStatusEnum.Processed:
                    {
                        eventHandler.Processed(callbackArgs, dispatchArgs.NotificationRecipients, processedTime);
                        break;
                    }

                case EmailStatusEnum.Delivered:
                    {
                        eventHandler.Delivered(callbackArgs, dispatchArgs.NotificationRecipients, processedTime);
                        break;
                    }

                // Reason is forwarded only for Dropped and Bounce; the other cases ignore it.
                case EmailStatusEnum.Dropped:
                    {
                        eventHandler.Dropped(callbackArgs, dispatchArgs.NotificationRecipients, processedTime, dispatchArgs.Reason);
                        break;
                    }

                case EmailStatusEnum.Bounce:
                    {
                        eventHandler.Bounced(callbackArgs, dispatchArgs.NotificationRecipients, processedTime, dispatchArgs.Reason);
                        break;
                    }

                case EmailStatusEnum.Unsubscribe:
                    {
                        eventHandler.Unsubscribed(callbackArgs, dispatchArgs.NotificationRecipients, processedTime);
                        break;
                    }

                // Only the two group cases forward dispatchArgs.NotificationSendGroup.
                case EmailStatusEnum.Group_Unsubscribe:
                    {
                        eventHandler.GroupUnsubscribe(callbackArgs, dispatchArgs.NotificationRecipients, processedTime, dispatchArgs.NotificationSendGroup);
                        break;
                    }

                case EmailStatusEnum.Group_Resubscribe:
                    {
                        eventHandler.GroupResubscribe(callbackArgs, dispatchArgs.NotificationRecipients, processedTime, dispatchArgs.NotificationSendGroup);
                        break;
                    }

                case EmailStatusEnum.SpamReport:
                    {
                        eventHandler.SpamReport(callbackArgs, dispatchArgs.NotificationRecipients, processedTime);
                        break;
                    }
            }
        }
    }
}

/*
 * Delivers notification status events to the callback handler named by an event callback
 * definition. The public Dispatch drops an event silently when the definition, its CallbackAqn or
 * its CallbackArgs is null, or when the lookup finds no handler. Otherwise the private overload
 * maps the email status to one handler method, passing the callback args, the recipients and a
 * processing time. Statuses with no matching handler method are ignored.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;

namespace FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents
{
    public class NotificationEventDispatch : INotificationEventDispatch
    {
        private readonly Interfaces.INotificationEventLookup notificationEventLookup;

        public NotificationEventDispatch(Interfaces.INotificationEventLookup notificationEventLookup)
        {
            this.notificationEventLookup = notificationEventLookup;
        }

        public void Dispatch(NotificationEventCallbackDefinition eventCallbackDefinition, NotificationEventDispatchArgs dispatchArgs)
        {
            if (eventCallbackDefinition ==null || eventCallbackDefinition.CallbackAqn == null || eventCallbackDefinition.CallbackArgs == null)
            {
                return;
            }

            // The lookup receives the whole definition; a null return means no handler was found,
            // and the event is dropped.
            INotificationEventCallbackHandler eventHandler = notificationEventLookup.GetHandler(eventCallbackDefinition);
            if (eventHandler == null)
            {
                return;
            }

            Dispatch(eventHandler,eventCallbackDefinition.CallbackArgs, dispatchArgs);
        }

        private void Dispatch(INotificationEventCallbackHandler eventHandler, NotificationEventCallbackArgs callbackArgs, NotificationEventDispatchArgs dispatchArgs)
        {
            // A missing ProcessedTime is replaced by the current local time, so handlers receive a
            // concrete DateTime.
            DateTime processTime = dispatchArgs.ProcessedTime ?? DateTime.Now;

            // There is no default branch, so a status not listed here, like the grouped ones at
            // the end, calls no handler and raises no error.
            switch (dispatchArgs.EmailStatus)
            {
                case EmailStatusEnum.Processed:
                    eventHandler.Processed(callbackArgs, dispatchArgs.NotificationRecipients, processTime);
                    break;
                case EmailStatusEnum.Delivered:
                    eventHandler.Delivered(callbackArgs, dispatchArgs.NotificationRecipients, processTime);
                    break;
                case EmailStatusEnum.Dropped:
                    // Dropped and Bounced also pass the Reason; the group subscription cases pass
                    // the send group instead.
                    eventHandler.Dropped(callbackArgs, dispatchArgs.NotificationRecipients, processTime, dispatchArgs.Reason);
                    break;
                case EmailStatusEnum.Bounced:
                    eventHandler.Bounced(callbackArgs, dispatchArgs.NotificationRecipients, processTime, dispatchArgs.Reason);
                    break;
                case EmailStatusEnum.SpamReport:
                    eventHandler.SpamReport(callbackArgs, dispatchArgs.NotificationRecipients, processTime);
                    break;
                case EmailStatusEnum.Unsubscribed:
                    eventHandler.Unsubscribed(callbackArgs, dispatchArgs.NotificationRecipients, processTime);
                    break;
                case EmailStatusEnum.GroupUnsubscribed:
                    eventHandler.GroupUnsubscribe(callbackArgs, dispatchArgs.NotificationRecipients, processTime, dispatchArgs.NotificationSendGroup);
                    break;
                case EmailStatusEnum.GroupResubscribed:
                    eventHandler.GroupResubscribe(callbackArgs, dispatchArgs.NotificationRecipients, processTime, dispatchArgs.NotificationSendGroup);
                    break;                    
                // Error, Open, Clicked, Deferred, Parsed and Inbound are accepted but produce no
                // callback.
                case EmailStatusEnum.Error:
                case EmailStatusEnum.Open:
                case EmailStatusEnum.Clicked:
                case EmailStatusEnum.Deferred:
                case EmailStatusEnum.Parsed:
                case EmailStatusEnum.Inbound:
                    break;
            }
        }
    }
}

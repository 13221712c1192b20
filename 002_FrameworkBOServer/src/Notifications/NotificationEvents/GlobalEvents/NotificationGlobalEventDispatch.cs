/*
 * Routes global email status events to the per-send-group handlers: Dispatch drops null args,
 * DispatchImpl switches on the email status, and each branch asks the lookup for a handler and
 * forwards the recipients with a processed time. Group unsubscribe and resubscribe go to the
 * handler for the send group named in the args, while a spam report is forwarded as an unsubscribe
 * to two fixed groups. The class satisfies two INotificationGlobalEventDispatch interfaces from
 * different namespaces with one Dispatch method.
 */
using System;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;

namespace FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents
{
	public class NotificationGlobalEventDispatch : INotificationGlobalEventDispatch, cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationGlobalEventDispatch
	{
		private readonly INotificationGlobalEventLookup notificationGlobalEventLookup;

		public NotificationGlobalEventDispatch(INotificationGlobalEventLookup notificationGlobalEventLookup)
		{
			this.notificationGlobalEventLookup = notificationGlobalEventLookup;
		}

		public void Dispatch(NotificationEventDispatchArgs dispatchArgs)
		{
			if (dispatchArgs == null)
				return;
			DispatchImpl(dispatchArgs);
		}

		private void DispatchImpl(NotificationEventDispatchArgs dispatchArgs)
		{
			// Statuses other than the three handled here are ignored without logging.
			switch (dispatchArgs.EmailStatus)
			{
				case EmailStatusEnum.GroupUnsubscribe:
					GroupUnsubscribe(dispatchArgs);
					break;
				case EmailStatusEnum.GroupResubscribe:
					GroupResubscribe(dispatchArgs);
					break;
				case EmailStatusEnum.SpamReport:
					// A spam report ignores the args' own send group and unsubscribes the
					// recipients from both PatientMarketing and Patient, in that order.
					UnSubscribe(NotificationSendGroup.PatientMarketing, dispatchArgs);
					UnSubscribe(NotificationSendGroup.Patient, dispatchArgs);
					break;
			}
		}

		private void UnSubscribe(NotificationSendGroup notificationSendGroup, NotificationEventDispatchArgs dispatchArgs)
		{
			INotificationGlobalEventCallbackHandler notificationEventCallbackHandler = notificationGlobalEventLookup.GetInstance(notificationSendGroup);
			if(notificationEventCallbackHandler == null)
				return;
			// A missing processed time falls back to the server's local current time.
			DateTime processedTime = dispatchArgs.ProcessedTime ?? DateTime.Now;
			notificationEventCallbackHandler.Unsubscribed(dispatchArgs.NotificationRecipients, processedTime);
		}

		private void GroupUnsubscribe(NotificationEventDispatchArgs dispatchArgs)
		{
			INotificationGlobalEventCallbackHandler notificationEventCallbackHandler = notificationGlobalEventLookup.GetInstance(dispatchArgs.NotificationSendGroup);
			if(notificationEventCallbackHandler == null)
				return;
			DateTime processedTime = dispatchArgs.ProcessedTime ?? DateTime.Now;
			notificationEventCallbackHandler.GroupUnsubscribe(dispatchArgs.NotificationRecipients, processedTime);
		}

		private void GroupResubscribe(NotificationEventDispatchArgs dispatchArgs)
		{
			INotificationGlobalEventCallbackHandler notificationEventCallbackHandler = notificationGlobalEventLookup.GetInstance(dispatchArgs.NotificationSendGroup);
			if(notificationEventCallbackHandler == null)
				return;
			DateTime processedTime = dispatchArgs.ProcessedTime ?? DateTime.Now;
			notificationEventCallbackHandler.GroupResubscribe(dispatchArgs.NotificationRecipients, processedTime);
		}
	}
}

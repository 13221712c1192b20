/*
 * Group-wide counterpart of the per-notification callback handler. Its methods take recipients but
 * no NotificationEventCallbackArgs, and the handler exposes the NotificationSendGroup it belongs
 * to through SendGroup. Both INotificationGlobalEventLookup and
 * INotificationGlobalEventCallbackLookup return this handler for a send group.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

using System;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces
{
	public interface INotificationGlobalEventCallbackHandler
	{
		NotificationSendGroup SendGroup { get; }

		void Sent(NotificationRecipients recipients, string details, string summary = "Notification sent");
		void SendFailure(NotificationRecipients recipients, string details, string summary = "Notification Send Failure");
		void Processed(NotificationRecipients recipients, DateTime processedTime);
		void Delivered(NotificationRecipients recipients, DateTime processedTime);
		void Dropped(NotificationRecipients recipients, DateTime processedTime, string reason);
		void Bounced(NotificationRecipients recipients, DateTime processedTime, string reason);
		void Unsubscribed(NotificationRecipients recipients, DateTime processedTime);
		/// <summary>
		/// There is no plain Resubscribe here, and the group methods take no group parameter
		/// because the handler already carries SendGroup.
		/// </summary>
		void GroupResubscribe(NotificationRecipients recipients, DateTime processedTime);
		void GroupUnsubscribe(NotificationRecipients recipients, DateTime processedTime);
		void SpamReport(NotificationRecipients recipients, DateTime processedTime);
	}
}

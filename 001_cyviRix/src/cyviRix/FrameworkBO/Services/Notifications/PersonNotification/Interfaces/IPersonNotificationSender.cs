/*
 * A sender tied to one SendType string. IsSendNeeded tests a NotificationRequest, and SendMessage
 * sends it and returns a sequence of SendStatus values.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces
{
	public interface IPersonNotificationSender
	{
		string SendType { get; }

		bool IsSendNeeded(NotificationRequest notificationRequest);
		IEnumerable<SendStatus> SendMessage(NotificationRequest notificationRequest);
	}
}

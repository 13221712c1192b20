/*
 * Resolves which callback handler type receives notification events for a send group, returning
 * that handler's Aqn string, which names a type and its assembly, from each handler class's static
 * GetAqnString.
 */
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents
{
	public class NotificationEventCallbackDirectory : INotificationEventCallbackDirectory
	{
		public string GetAqn(NotificationSendGroup sendGroup)
		{
			switch (sendGroup)
			{
				case NotificationSendGroup.PatientMarketing:
					return PatientMarketingNotificationEventCallbackHandler.GetAqnString();
				case NotificationSendGroup.Patient:
					return StatementsNotificationEventCallbackHandler.GetAqnString();
				case NotificationSendGroup.PrmEntity:
					return PatientNotificationEventCallbackHandler.GetAqnString();
				case NotificationSendGroup.ResponsibleParty:
					return PatientPortalNotificationEventCallbackHandler.GetAqnString();
				// Any send group value without its own case falls back to the null handler's
				// string.
				default:
					return NullNotificationEventCallbackHandler.GetAqnString();
			}
		}
	}
}

/*
 * Returns the global callback handler for a NotificationSendGroup, with the same shape as
 * INotificationGlobalEventLookup.GetInstance under a different method name.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces
{
	public interface INotificationGlobalEventCallbackLookup
	{
		INotificationGlobalEventCallbackHandler GetGlobalEmailCallbackHandler(NotificationSendGroup sendGroup);
	}
}

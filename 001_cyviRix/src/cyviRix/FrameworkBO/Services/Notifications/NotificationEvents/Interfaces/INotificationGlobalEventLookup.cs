/*
 * Factory-style lookup that gives the INotificationGlobalEventCallbackHandler for a given
 * NotificationSendGroup.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces
{
	public interface INotificationGlobalEventLookup
	{
		INotificationGlobalEventCallbackHandler GetInstance(NotificationSendGroup sendGroup);
	}
}

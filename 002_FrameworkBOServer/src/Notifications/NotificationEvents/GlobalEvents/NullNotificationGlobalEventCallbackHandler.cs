/*
 * Fallback the lookup returns when no registered handler matches; it adds nothing to its base.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents
{
	public class NullNotificationGlobalEventCallbackHandler : NotificationGlobalEventCallbackHandlerBase
	{

	}
}

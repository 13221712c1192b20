/*
 * Picks the global event callback handler for a send group from the injected handler set, matching
 * on each handler's SendGroup property.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationEvents.Factories
{
	public class NotificationGlobalEventLookup : INotificationGlobalEventLookup
	{
		private readonly IEnumerable<INotificationGlobalEventCallbackHandler> globalEventCallbackHandlers;

		public NotificationGlobalEventLookup(IEnumerable<INotificationGlobalEventCallbackHandler> globalEventCallbackHandlers)
		{
			this.globalEventCallbackHandlers = globalEventCallbackHandlers;
		}

		public INotificationGlobalEventCallbackHandler GetInstance(NotificationSendGroup sendGroup)
		{
			// If several handlers share a group, the first in enumeration order wins; with no
			// match a new null handler is returned, so callers never receive null.
			foreach (var item in globalEventCallbackHandlers.Where(l => l.SendGroup == sendGroup))
				return item;
			return new NullNotificationGlobalEventCallbackHandler();
		}
	}
}

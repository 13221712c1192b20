using System;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using StructureMap;

namespace FrameworkBO.Server.Notifications.NotificationEvents.Factories
{
	/// <summary>
	/// Builds, through the container, the callback handler a callback definition names (its CallbackAqn,
	/// "type name, assembly"); null when that type is not a handler that can be loaded.
	/// </summary>
	public class NotificationEventLookup : INotificationEventLookup
	{
		private readonly IContainer container;

		public NotificationEventLookup(IContainer container)
		{
			this.container = container;
		}

		public INotificationEventCallbackHandler GetHandler(NotificationEventCallbackDefinition eventCallbackDefintion)
		{
			Type handlerType = string.IsNullOrEmpty(eventCallbackDefintion?.CallbackAqn) ? null : Type.GetType(eventCallbackDefintion.CallbackAqn, false);
			if (handlerType == null || !typeof(INotificationEventCallbackHandler).IsAssignableFrom(handlerType))
			{
				return null;
			}

			return (INotificationEventCallbackHandler)container.GetInstance(handlerType);
		}
	}
}

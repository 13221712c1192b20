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
	public class NotificationEventLookup : INotificationEventLookup, cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationEventLookup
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

		/// <summary>
		/// The same lookup for the handlers of the notification-events family (the text-message replies' listeners).
		/// </summary>
		cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationEventCallbackHandler cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationEventLookup.GetHandler(NotificationEventCallbackDefinition eventCallbackDefintion)
		{
			Type handlerType = string.IsNullOrEmpty(eventCallbackDefintion?.CallbackAqn) ? null : Type.GetType(eventCallbackDefintion.CallbackAqn, false);
			if (handlerType == null || !typeof(cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationEventCallbackHandler).IsAssignableFrom(handlerType))
			{
				return null;
			}

			return (cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationEventCallbackHandler)container.GetInstance(handlerType);
		}
	}
}

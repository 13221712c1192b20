using System;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using StructureMap;
using EventsInterfaces = cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;

namespace FrameworkBO.Server.Notifications.NotificationEvents.Factories
{
	/// <summary>
	/// Builds, through the container, the callback handler a callback definition names (its CallbackAqn,
	/// "type name, assembly"); null when that type is not a handler that can be loaded.
	/// </summary>
	public class NotificationEventLookup : INotificationEventLookup, EventsInterfaces.INotificationEventLookup
	{
		private readonly IContainer container;

		public NotificationEventLookup(IContainer container)
		{
			this.container = container;
		}

		public INotificationEventCallbackHandler GetHandler(NotificationEventCallbackDefinition eventCallbackDefintion)
		{
			return GetHandler<INotificationEventCallbackHandler>(eventCallbackDefintion);
		}

		/// <summary>
		/// The same lookup for the handlers of the notification-events family (the text-message replies' listeners).
		/// </summary>
		EventsInterfaces.INotificationEventCallbackHandler EventsInterfaces.INotificationEventLookup.GetHandler(NotificationEventCallbackDefinition eventCallbackDefintion)
		{
			return GetHandler<EventsInterfaces.INotificationEventCallbackHandler>(eventCallbackDefintion);
		}

		private THandler GetHandler<THandler>(NotificationEventCallbackDefinition eventCallbackDefintion) where THandler : class
		{
			Type handlerType = string.IsNullOrEmpty(eventCallbackDefintion?.CallbackAqn) ? null : Type.GetType(eventCallbackDefintion.CallbackAqn, false);
			if (handlerType == null || !typeof(THandler).IsAssignableFrom(handlerType))
			{
				return null;
			}

			return (THandler)container.GetInstance(handlerType);
		}
	}
}

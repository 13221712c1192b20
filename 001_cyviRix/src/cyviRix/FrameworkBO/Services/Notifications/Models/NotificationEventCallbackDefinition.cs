using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Names the handler (by assembly-qualified name) told of a notification's events, and the args it gets.
    /// </summary>
    [Serializable]
    public class NotificationEventCallbackDefinition
    {
        /// <summary>
        /// Starts at the null handler, so a request with no callback of its own still names a handler.
        /// </summary>
        public NotificationEventCallbackDefinition()
        {
            CallbackAqn = "cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.ApplicationEvents.NullNotificationEventCallbackHandler, FrameworkBO";
            CallbackArgs = new NotificationEventCallbackArgs();
        }

        public string CallbackAqn { get; set; }

        public NotificationEventCallbackArgs CallbackArgs { get; set; }
    }
}

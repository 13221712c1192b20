/*
 * Handler that keeps all of the base class's logging per event, but reports itself as the null
 * callback handler and returns a fixed type-name string from GetAqn.
 */
namespace cyviRix.FrameworkBO.Services.Notifications
{
    public class NullNotificationEventCallbackHandler : NotificationEventCallbackHandlerBase
    {
        public override string GetAqn() { return GetAqnString(); }

        /// <summary>
        /// Static so the same string can be had without creating a handler, and the instance GetAqn
        /// returns exactly this value.
        /// </summary>
        public static string GetAqnString() { return "cyviRix.FrameworkBO.Services.Notifications.NullNotificationEventCallbackHandler, FrameworkBO"; }

        public override bool IsNullCallbackHandler { get { return true; } }
    }
}

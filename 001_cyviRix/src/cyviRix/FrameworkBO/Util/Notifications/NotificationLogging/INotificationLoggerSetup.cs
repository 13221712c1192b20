/*
 * Declares one parameterless Setup call for notification logging.
 */
namespace cyviRix.FrameworkBO.Util.Notifications.NotificationLogging
{
	public interface INotificationLoggerSetup
	{
		void Setup();
	}
}

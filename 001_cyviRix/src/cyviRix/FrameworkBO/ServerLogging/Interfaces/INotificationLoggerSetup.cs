/*
 * Exposes one Setup() call that prepares notification logging before it is used.
 */
namespace cyviRix.FrameworkBO.ServerLogging.Interfaces {
	public interface INotificationLoggerSetup {
		void Setup();
	}
}

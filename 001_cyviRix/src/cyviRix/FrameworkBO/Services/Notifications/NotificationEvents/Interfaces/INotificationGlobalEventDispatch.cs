/*
 * The global dispatch path takes only the dispatch arguments, with no callback definition.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces
{
	public interface INotificationGlobalEventDispatch
	{
		void Dispatch(NotificationEventDispatchArgs dispatchArgs);
	}
}

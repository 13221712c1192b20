/*
 * Selects the per-person allowed-address lookup for a NotificationSendGroup, so each send group
 * can get a different lookup.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces
{
	public interface IAllowedEmailAddressForPersonLookupBySendGroupFactory
	{
		IAllowedEmailAddressForPersonLookupBySendGroup GetInstance(NotificationSendGroup sendGroup);
	}
}

/*
 * Chooses, for each NotificationSendGroup, the IAllowedEmailAddressForCorporationLookupBySendGroup
 * to use, matching the person-side factory beside it.
 */
using cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces
{
	public interface IAllowedEmailAddressForCorporationLookupBySendGroupFactory
	{
		IAllowedEmailAddressForCorporationLookupBySendGroup GetInstance(NotificationSendGroup sendGroup);
	}
}

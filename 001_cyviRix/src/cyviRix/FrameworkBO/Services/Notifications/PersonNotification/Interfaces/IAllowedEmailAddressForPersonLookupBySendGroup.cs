/*
 * Given a person's Guid, yields the EmailAddress values allowed for that person; an instance is
 * obtained per send group from its factory.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces
{
	public interface IAllowedEmailAddressForPersonLookupBySendGroup
	{
		IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid);
	}
}

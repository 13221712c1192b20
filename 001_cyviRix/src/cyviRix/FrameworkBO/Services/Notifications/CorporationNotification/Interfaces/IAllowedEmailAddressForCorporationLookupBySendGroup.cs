/*
 * Returns the allowed email addresses for one person uid as an enumerable of EmailAddress values.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.Interfaces
{
    public interface IAllowedEmailAddressForCorporationLookupBySendGroup
    {
        IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid);
    }
}

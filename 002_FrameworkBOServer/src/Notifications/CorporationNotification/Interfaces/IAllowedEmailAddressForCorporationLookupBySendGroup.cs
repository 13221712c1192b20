/*
 * Declares an address lookup keyed only by a Guid named personUid, with no send group argument. It
 * returns the allowed email addresses as a sequence.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace FrameworkBO.Server.Notifications.CorporationNotification.Interfaces
{
    public interface IAllowedEmailAddressForCorporationLookupBySendGroup
    {
        IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid);
    }
}

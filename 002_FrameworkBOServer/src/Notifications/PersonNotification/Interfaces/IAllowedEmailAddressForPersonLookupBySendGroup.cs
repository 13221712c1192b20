/*
 * Declares an allowed-address lookup keyed only by person uid. No send group is passed in.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.Notifications.PersonNotification.Interfaces
{
    public interface IAllowedEmailAddressForPersonLookupBySendGroup
    {
        IEnumerable<EmailAddress> AllowedEmailAddresses(Guid personUid);
    }
}

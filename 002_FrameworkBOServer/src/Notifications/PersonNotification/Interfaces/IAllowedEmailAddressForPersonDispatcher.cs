/*
 * Declares resolving the allowed email addresses for a person within a given send group, returned
 * as a sequence.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.Notifications.PersonNotification.Interfaces
{
    public interface IAllowedEmailAddressForPersonDispatcher
    {
        IEnumerable<EmailAddress> AllowedEmailAddresses(NotificationSendGroup sendGroup, Guid personUid);
    }
}

/*
 * Declares resolving the allowed email addresses for a corporation uid within a given send group.
 * The send group argument is what sets it apart from the per-group lookup.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace FrameworkBO.Server.Notifications.CorporationNotification.Interfaces
{
    public interface IAllowedEmailAddressForCorporationDispatcher
    {
        IEnumerable<EmailAddress> AllowedEmailAddresses(NotificationSendGroup sendGroup, Guid corporationUid);
    }
}

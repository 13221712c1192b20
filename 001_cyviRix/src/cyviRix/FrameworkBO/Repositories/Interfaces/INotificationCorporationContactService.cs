/*
 * Declares lookup of a notification contact by corporation UID.
 */
using System;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface INotificationCorporationContactService
    {
        NotificationCorporationContactDto GetContact(Guid corporationUid);
    }
}

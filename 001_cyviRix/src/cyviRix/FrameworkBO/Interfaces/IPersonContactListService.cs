using cyviRix.Framework.Interfaces;
using FrameworkBO.Util.NotificationService;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Provides services for person contact list operations.
    /// </summary>
    public interface IPersonContactListService
    {
        /// <summary>
        /// Gets a list of person contacts based on the notification request.
        /// </summary>
        /// <param name="dbContext">Gets a database context instance.</param>
        /// <param name="sendDto">Gets a send notification request.</param>
        /// <returns>Returns a list of person contacts.</returns>
        List<Notification> GetPersonContactList(IDBContext dbContext,
            SendNotification sendDto);

        /// <summary>
        /// Gets a person contact based on the notification request.
        /// </summary>
        /// <param name="dbContext">Gets a database context instance.</param>
        /// <param name="personUid">Gets a person uid.</param>
        /// <returns>Returns a person contact</returns>
        Notification GetPersonContact(IDBContext dbContext,
            Guid personUid);
    }
}

/*
 * Extends the responsible party repository with two updates that mark statement notifications as
 * allowed or not allowed for a set of NotificationRecipients.
 */
using cyviRix.Framework;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IAccountResponsiblePartyStatementsRepository : IAccountResponsiblePartyRepository
    {
        void UpdateSendStatementNotificationNotAllowed(NotificationRecipients recipients);

        void UpdateSendStatementNotificationAllowed(NotificationRecipients recipients);
    }
}

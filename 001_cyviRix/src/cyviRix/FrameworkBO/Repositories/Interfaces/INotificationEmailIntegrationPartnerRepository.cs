/*
 * Adds to the integration partner repository a credentials read for email notifications and a flag
 * for whether email sending is enabled.
 */
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface INotificationEmailIntegrationPartnerRepository : IIntegrationPartnerRepository
    {
        NotificationEmailIntegrationCredentials GetCredentials();

        bool IsEmailSendingEnabled();
    }
}

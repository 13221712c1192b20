/*
 * Adds to the integration partner repository a credentials read for SMS notifications and a flag
 * for whether SMS messaging is enabled.
 */
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface INotificationSmsMessageIntegrationPartnerRepository : IIntegrationPartnerRepository
    {
        NotificationSmsMessageIntegrationCredentials GetCredentials();

        bool IsSmsMessageEnabled();
    }
}

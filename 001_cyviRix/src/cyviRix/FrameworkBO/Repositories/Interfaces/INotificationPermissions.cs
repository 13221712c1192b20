/*
 * Declares two flags that say whether email or SMS sending is enabled on a test database.
 */
namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface INotificationPermissions
    {
        bool SendingOfEmailEnabledIfTestDatabase();

        bool SendingOfSmsMessageEnabledIfTestDatabase();
    }
}

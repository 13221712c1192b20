/*
 * Passes both test-database sending questions, one for email and one for SMS, straight to
 * IDatabasePermissions and returns its answers unchanged. The class holds no state apart from that
 * dependency.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;

namespace cyviRix.FrameworkBO.Repositories.Notifications
{
    public class NotificationPermissions : INotificationPermissions
    {
        readonly IDatabasePermissions databasePermissions;

        public NotificationPermissions(IDatabasePermissions databasePermissions)
        {
            this.databasePermissions = databasePermissions;
        }

        public bool SendingOfEmailEnabledIfTestDatabase()
        {
            return databasePermissions.IsEmailSendingEnabled();
        }

        public bool SendingOfSmsMessageEnabledIfTestDatabase()
        {
            return databasePermissions.IsSmsMessageSendingEnabled();
        }
    }
}

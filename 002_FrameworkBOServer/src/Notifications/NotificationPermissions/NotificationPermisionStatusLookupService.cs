/*
 * Answers whether email and SMS notifications may be sent by passing each question to the injected
 * database permissions object and, for each channel, gathering the answers into a DTO. Each DTO
 * method makes three separate calls on that object, so the values are read fresh on every call and
 * nothing is cached here.
 */
using FrameworkBO.Server.Repositories.Permissions;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationPermissions
{
    // ##############################################################################
    public class NotificationPermisionStatusLookupService : INotificationPermisionStatusLookupService
    {
        /// <summary>
        /// Declared as the interface but filled from the concrete class the constructor receives;
        /// every query below goes through it.
        /// </summary>
        private readonly IDatabasePermissions databasePermissions;

        // ############################################################################
        public NotificationPermisionStatusLookupService(DatabasePermissions databasePermissions)
        {
            this.databasePermissions = databasePermissions;
        }

        // #####################################################
        public  EmailNotificationPermissionsDto GetEmailNotificationPermissions()
        {
            // Each property is filled by its own call below, so the DTO is a snapshot of the
            // settings taken when this method runs.
            return new EmailNotificationPermissionsDto
            {
                IsTestDatabase = IsTestDatabase(),
                IsSendingEnabled = IsEmailSendingEnabled(),
                IsSendingEnabledForTestDatabase = IsEmailSendingEnabledForTestDatabase()
            };
        }

        // ##################################################
        public SmsNotificationPermissionsDto GetSmsNotificationPermissions()
        {
            // Follows the same pattern as the email DTO, but the test-database flag comes from the
            // SMS-specific test-systems query.
            return new SmsNotificationPermissionsDto
            {
                IsTestDatabase = IsTestDatabase(),
                IsSendingEnabled = IsSmsMessageSendingEnabled(),
                IsSendingEnabledForTestDatabase = IsSmsMessageSendingEnabledForTestSystems()
            };
        }

        // #############################################################################
        public bool IsTestDatabase()
        {
            // Passes the answer through unchanged; both DTO methods above use it for their
            // IsTestDatabase field.
            return databasePermissions.IsTestDatabase();
        }

        // ##############################################################################
        public bool IsEmailSendingEnabled()
        {
            return databasePermissions.IsEmailSendingEnabled();
        }

        // #####################################################
        public bool IsEmailSendingEnabledForTestDatabase()
        {
            return databasePermissions.IsEmailSendingEnabled();
        }

        public bool IsSmsMessageSendingEnabled()
        {
            return databasePermissions.IsSmsMessageSendingEnabled();
        }

        // #########################################################
        public bool IsSmsMessageSendingEnabledForTestSystems()
        {
            // Supplies the IsSendingEnabledForTestDatabase value of the SMS DTO.
            return databasePermissions.IsSmsMessageSendingEnabledForTestSystems();
        }
    }
}

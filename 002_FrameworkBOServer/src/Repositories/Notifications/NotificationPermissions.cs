/*
 * Passes the email and SMS notification permission checks straight to the database permissions
 * service without adding any logic of its own.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;

namespace FrameworkBO.Server.Repositories.Notifications
{
	public class NotificationPermissions : INotificationPermissions
	{
		private readonly IDatabasePermissions databasePermissions;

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

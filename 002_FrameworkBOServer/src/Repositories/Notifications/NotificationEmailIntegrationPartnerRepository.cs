/*
 * Reads the email integration partner record through the inherited Read and derives two things
 * from it: whether email sending is enabled, and its credentials. Credentials are deserialized
 * from the record's AdditionalOutboundXml; a blank value yields a new, empty credentials object
 * instead.
 */
using FrameworkBO.Server.Repositories.Transmissions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Repositories.Notifications
{
	public class NotificationEmailIntegrationPartnerRepository : IntegrationPartnerRepository, INotificationEmailIntegrationPartnerRepository
	{
		public NotificationEmailIntegrationPartnerRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
		{
		}

		public NotificationEmailIntegrationCredentials GetCredentials()
		{
			return GetCredentialsFromListIntegrationPartner();
		}

		public bool IsEmailSendingEnabled()
		{
			var integrationPartner = GetIntegrationPartner();
			// A missing record counts as disabled, and so does an inactive one.
			return integrationPartner != null && !integrationPartner.Inactive;
		}

		#region Get Partner from ListIntegrationPartner

		private NotificationEmailIntegrationCredentials GetCredentialsFromListIntegrationPartner()
		{
			var integrationPartner = GetIntegrationPartner();
			if (string.IsNullOrWhiteSpace(integrationPartner.AdditionalOutboundXml))
			{
				return new NotificationEmailIntegrationCredentials();
			}

			return XElementObjectSerializer.FromXmlString<NotificationEmailIntegrationCredentials>(integrationPartner.AdditionalOutboundXml);
		}

		/// <summary>
		/// Always reads the single partner row identified by a fixed system Guid.
		/// </summary>
		private IntegrationPartnerDto GetIntegrationPartner()
		{
			return Read(SystemGuid.ListIntegrationPartnerSendGridUid);
		}
		
		#endregion

	}
}

/*
 * Reads the SMS integration partner record, found by a fixed system Guid, to report whether SMS
 * sending is enabled and to supply its credentials. Credentials come from deserializing the
 * record's AdditionalOutboundXml, or are a new empty object when that XML is blank.
 */
using FrameworkBO.Server.Repositories.Transmissions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Repositories.Notifications
{
	public class NotificationSmsMessageIntegrationPartnerRepository : IntegrationPartnerRepository, INotificationSmsMessageIntegrationPartnerRepository
    {
		private readonly IProductParameterRepository productParameterRepository;


		public NotificationSmsMessageIntegrationPartnerRepository(IAppServerDbContext appServerDbContext, IProductParameterRepository productParameterRepository) 
            : base(appServerDbContext)
		{
			this.productParameterRepository = productParameterRepository;
		}

		public NotificationSmsMessageIntegrationCredentials GetCredentials()
        {
			return GetCredentialsFromListIntegrationPartner();
		}

		public bool IsSmsMessageEnabled()
		{
			var integrationPartner = GetNotificationSmsMessageIntegrationPartner();
			// Enabled only when the record exists and is not inactive; a missing record reads as
			// disabled.
			return integrationPartner != null && !integrationPartner.Inactive;
		}

		#region Get Partner from ListIntegrationPartner

		private NotificationSmsMessageIntegrationCredentials GetCredentialsFromListIntegrationPartner()
		{
			var integrationPartner = GetNotificationSmsMessageIntegrationPartner();
			// Whitespace-only XML is treated as absent, so deserialization runs only on actual
			// content.
			if (string.IsNullOrWhiteSpace(integrationPartner.AdditionalOutboundXml))
			{
				return new NotificationSmsMessageIntegrationCredentials();
			}

			return XElementObjectSerializer.FromXmlString<NotificationSmsMessageIntegrationCredentials>(integrationPartner.AdditionalOutboundXml);
		}

		private IntegrationPartnerDto GetNotificationSmsMessageIntegrationPartner()
		{
			return Read(SystemGuid.ListIntegrationPartnerTwilioUid);
		}

		#endregion


	}
}

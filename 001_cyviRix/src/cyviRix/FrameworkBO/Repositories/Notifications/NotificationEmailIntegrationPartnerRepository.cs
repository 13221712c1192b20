/*
 * Reads the email integration partner record, identified by a fixed system GUID, through the base
 * repository's Read method. From that record it derives two things: an enabled flag and the
 * credentials stored as XML in AdditionalOutboundXml. Both public methods go through
 * GetIntegrationPartner, so each call invokes Read again.
 */
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Repositories.Transmissions;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.Notifications
{
    public class NotificationEmailIntegrationPartnerRepository : IntegrationPartnerRepository, INotificationEmailIntegrationPartnerRepository
    {
        public NotificationEmailIntegrationPartnerRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public NotificationEmailIntegrationCredentials GetCredentials()
        {
            return GetCredentialsFromListIntegrationPartner();
        }

        public bool IsEmailSendingEnabled()
        {
            IntegrationPartnerDto integrationPartnerDto = GetIntegrationPartner();
            // A missing record counts as disabled, and so does one marked Inactive.
            return integrationPartnerDto != null && !integrationPartnerDto.Inactive;
        }

        NotificationEmailIntegrationCredentials GetCredentialsFromListIntegrationPartner()
        {
            IntegrationPartnerDto integrationPartnerDto = GetIntegrationPartner();

            // The record must exist here, since it is dereferenced without a check. If the XML is
            // null, empty or whitespace, the method returns an empty credentials object instead of
            // trying to deserialize.
            if (string.IsNullOrWhiteSpace(integrationPartnerDto.AdditionalOutboundXml))
            {
                return new NotificationEmailIntegrationCredentials();
            }

            // Deserializes the stored XML directly into the credentials model, including its Site
            // section.
            NotificationEmailIntegrationCredentials credentials = XElementObjectSerializer.FromXmlString<NotificationEmailIntegrationCredentials>(integrationPartnerDto.AdditionalOutboundXml);
            return credentials;
        }

        IntegrationPartnerDto GetIntegrationPartner()
        {
            IntegrationPartnerDto integrationPartnerDto = Read(SystemGuid.ListIntegrationPartnerSendGridUid);
            return integrationPartnerDto;
        }
    }
}

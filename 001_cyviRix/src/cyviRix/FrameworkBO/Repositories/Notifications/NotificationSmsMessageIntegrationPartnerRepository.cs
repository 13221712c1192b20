/*
 * Reads the SMS integration partner record, identified by a fixed system GUID, through the base
 * repository's Read method. From that record it derives an enabled flag and credentials
 * deserialized from AdditionalOutboundXml. Both public methods go through
 * GetNotificationSmsMessageIntegrationPartner, so every call invokes Read again. Apart from the
 * GUID, the logic matches the email repository.
 */
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Repositories.Transmissions;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.Notifications
{
    public class NotificationSmsMessageIntegrationPartnerRepository : IntegrationPartnerRepository, INotificationSmsMessageIntegrationPartnerRepository
    {
        readonly IProductParameterRepository productParameterRepository;

        public NotificationSmsMessageIntegrationPartnerRepository(IDBContextProvider dbContextProvider, IProductParameterRepository productParameterRepository) : base(dbContextProvider)
        {
            this.productParameterRepository = productParameterRepository;
        }

        public NotificationSmsMessageIntegrationCredentials GetCredentials()
        {
            return GetCredentialsFromListIntegrationPartner();
        }

        public bool IsSmsMessageEnabled()
        {
            IntegrationPartnerDto integrationPartnerDto = GetNotificationSmsMessageIntegrationPartner();
            // A missing record or one marked Inactive yields false.
            return integrationPartnerDto != null && !integrationPartnerDto.Inactive;
        }

        NotificationSmsMessageIntegrationCredentials GetCredentialsFromListIntegrationPartner()
        {
            IntegrationPartnerDto integrationPartnerDto = GetNotificationSmsMessageIntegrationPartner();

            // The record must exist, since it is dereferenced without a null check. Blank or
            // whitespace XML yields an empty credentials object, so NotificationConfiguration's
            // phone-number lookup then reads Site from that empty object.
            if (string.IsNullOrWhiteSpace(integrationPartnerDto.AdditionalOutboundXml))
            {
                return new NotificationSmsMessageIntegrationCredentials();
            }

            // The deserialized credentials carry the Site section from which the sending phone
            // number is later read.
            NotificationSmsMessageIntegrationCredentials credentials = XElementObjectSerializer.FromXmlString<NotificationSmsMessageIntegrationCredentials>(integrationPartnerDto.AdditionalOutboundXml);
            return credentials;
        }

        IntegrationPartnerDto GetNotificationSmsMessageIntegrationPartner()
        {
            // This is the only place the fixed partner GUID is used, so both credentials and
            // enablement come from this one record.
            IntegrationPartnerDto integrationPartnerDto = Read(SystemGuid.ListIntegrationPartnerTwilioUid);
            return integrationPartnerDto;
        }
    }
}

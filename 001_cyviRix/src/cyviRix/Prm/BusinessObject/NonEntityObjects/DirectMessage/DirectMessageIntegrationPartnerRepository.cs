using System;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage
{
    /// <summary>Reads the Direct messaging partner of a transmission configuration.</summary>
    public static class DirectMessageIntegrationPartnerRepository
    {
        /// <summary>
        /// The partner of the configuration; inactive when the configuration's partner row is inactive or missing. Version and
        /// subdomain come from the configuration's AdditionalOutboundXML root attributes (Version, Subdomain, SubdomainActive,
        /// SubdomainCertificateRequired). Null when the configuration is not found.
        /// </summary>
        public static DirectMessageIntegrationPartner GetDirectMessageIntegrationPartner(ObjectContext objectContext, Guid transmissionConfigurationUid)
        {
            TransmissionConfiguration configuration = new TransmissionConfigurationFactory(objectContext).FindObject(transmissionConfigurationUid);
            if (configuration == null)
            {
                return null;
            }
            ListIntegrationPartner partner = configuration.IntegrationPartner;
            DirectMessageIntegrationPartner result = new DirectMessageIntegrationPartner
            {
                TransmissionConfigurationUid = transmissionConfigurationUid,
                IntegrationPartnerUid = partner == null ? Guid.Empty : partner.IntegrationPartnerUid,
                Name = partner?.Name,
                Inactive = partner == null || partner.Inactive,
            };
            if (!string.IsNullOrWhiteSpace(configuration.AdditionalOutboundXML))
            {
                XElement root = XElement.Parse(configuration.AdditionalOutboundXML);
                result.Version = (string)root.Attribute("Version");
                result.Subdomain = (string)root.Attribute("Subdomain");
                result.SubdomainActive = IsTrue((string)root.Attribute("SubdomainActive"));
                result.SubdomainCertificateRequired = IsTrue((string)root.Attribute("SubdomainCertificateRequired"));
            }
            return result;
        }

        private static bool IsTrue(string value)
        {
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}

/*
 * Holds SMS integration credentials that are XML-serialized under a root element named
 * Credentials. The Dralano part has no members. The Site part carries the phone number, account ID
 * and short code.
 */
using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    [Serializable]
    [XmlRoot("Credentials")]
    public class NotificationSmsMessageIntegrationCredentials
    {
        /// <summary>
        /// Creates both parts up front, so a new instance never has a null Dralano or Site.
        /// </summary>
        public NotificationSmsMessageIntegrationCredentials()
        {
            Dralano = new DralanoConfigurationData();
            Site = new SiteConfigurationData();
        }

        public DralanoConfigurationData Dralano { get; set; }

        public SiteConfigurationData Site { get; set; }

        public class DralanoConfigurationData
        {
            public DralanoConfigurationData() { }
        }

        public class SiteConfigurationData
        {
            public string PhoneNumber { get; set; }

            public string AccountID { get; set; }

            public string ShortCode { get; set; }
        }
    }
}

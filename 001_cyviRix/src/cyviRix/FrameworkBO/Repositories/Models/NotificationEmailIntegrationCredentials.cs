using System;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    /// <summary>
    /// Both credential types share the XML root "Credentials", so a document alone does not say
    /// which of the two it deserializes into.
    /// </summary>
    [Serializable]
    [XmlRoot("Credentials")]
    public class NotificationEmailIntegrationCredentials
    {
        /// <summary>
        /// Sub-objects are created up front so readers of Dralano or Site never meet null on a new
        /// instance.
        /// </summary>
        public NotificationEmailIntegrationCredentials()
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
            public string EmailAddress { get; set; }

            public string EmailAddressName { get; set; }
        }
    }
}

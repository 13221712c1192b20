using System;
using System.IO;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Util.IntegrationPartners
{
    /// <summary>
    /// The Kno2 document linking partner's credentials, read from its AdditionalOutboundXML: one set for
    /// production and one for test; IsTestMode (the partner's TestMode) picks the active set.
    /// </summary>
    [Serializable]
    [XmlRoot("Credentials")]
    public class Kno2DocumentLinkingCredentialsConfig
    {
        public CredentialsDto Production { get; set; } = new CredentialsDto();
        public CredentialsDto Test { get; set; } = new CredentialsDto();

        [XmlIgnore]
        public bool IsTestMode { get; set; }

        public CredentialsDto GetActiveCredentials()
        {
            return IsTestMode ? Test : Production;
        }

        /// <summary>
        /// Empty XML gives empty credentials.
        /// </summary>
        public static Kno2DocumentLinkingCredentialsConfig FromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return new Kno2DocumentLinkingCredentialsConfig();
            }

            using (var reader = new StringReader(xml))
            {
                return (Kno2DocumentLinkingCredentialsConfig)new XmlSerializer(typeof(Kno2DocumentLinkingCredentialsConfig)).Deserialize(reader);
            }
        }

        public class CredentialsDto
        {
            public string BaseUrl { get; set; }
            public string AppId { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
        }
    }
}

using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The additional configuration of a sender's Direct address (ViewSenderDirectAddress.AdditionalConfigurationXML): the
    /// Direct partner (Nitor) account entries with the password the address sends with.
    /// </summary>
    [XmlRoot("AdditionalConfiguration")]
    public class SenderDirectAddressConfiguration : MessageDataXml
    {
        [XmlElement("Nitor")]
        public List<NitorConfiguration> Nitors { get; set; }

        public class NitorConfiguration
        {
            [XmlAttribute]
            public string Password { get; set; }
        }
    }
}

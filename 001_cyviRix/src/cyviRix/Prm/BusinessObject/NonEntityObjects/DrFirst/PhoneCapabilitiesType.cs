using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst
{
    /// <summary>The body of a phone capability reply: one entry per phone number asked about.</summary>
    public class PhoneCapabilitiesType
    {
        [XmlElement("SMSCapabilities")]
        public List<SMSCapabilitiesType> SMSCapabilities { get; set; }
    }
}

using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst
{
    /// <summary>Whether one phone number can receive text messages.</summary>
    public class SMSCapabilitiesType
    {
        [XmlAttribute]
        public string PhoneNumber { get; set; }

        [XmlAttribute]
        public bool SMSCapable { get; set; }
    }
}

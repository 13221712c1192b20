/*
 * Credentials read by XmlSerializer from the partner's AdditionalOutboundXML; element names
 * default to the class and property names.
 */
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    [XmlRoot]
    public class ChironCredentials
    {
        [XmlElement]
        public string NorsaviaUrl { get; set; }

        [XmlElement]
        public string SSOUrl { get; set; }

        [XmlElement]
        public string ClientId { get; set; }

        [XmlElement]
        public string ClientSecret { get; set; }
    }
}

using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO
{
    /// <summary>
    /// The Appriss Health logins kept in the partner's outbound XML: the base url and one config per state.
    /// </summary>
    [XmlRoot("apprissCredentials")]
    public class ApprissCredentials
    {
        [XmlAttribute("url")]
        public string Url { get; set; }

        [XmlElement("config")]
        public List<ApprissConfig> Config { get; set; } = new List<ApprissConfig>();
    }

    public class ApprissConfig
    {
        [XmlElement("state")]
        public ApprissState State { get; set; }

        [XmlElement("userName")]
        public string UserName { get; set; }

        [XmlElement("password")]
        public string Password { get; set; }
    }

    public class ApprissState
    {
        [XmlAttribute("abbreviation")]
        public string Abbreviation { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}

using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    [XmlRoot("logicoyCredentials")]
    public class LogicoyCredentials
    {
        public LogicoyCredentials()
        {
            // Config is never null here, so an object built this way can be added to at once.
            if (this.Config == null)
            {
                this.Config = new List<Config>();
            }
        }

        /// <summary>
        /// Gets or Sets baseUrl
        /// </summary>  
        [XmlAttribute("url")]
        public string Url { get; set; }


        /// <summary>
        /// Gets or Sets config
        /// </summary>
        [XmlElement("config")]
        public List<Config> Config { get; set; }
    }

    [XmlRoot("config")]
    public class Config
    {
        /// <summary>
        /// Gets or Sets State
        /// </summary>
        [XmlElement("state")]
        public State State { get; set; }

        /// <summary>
        /// Gets or Sets username
        /// </summary>
        [XmlElement("userName")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or Sets password
        /// </summary>
        [XmlElement("password")]
        public string Password { get; set; }

        /// <summary>
        /// Gets or Sets URL
        /// </summary>
        [XmlElement("url")]
        public string Url { get; set; }
    }
}

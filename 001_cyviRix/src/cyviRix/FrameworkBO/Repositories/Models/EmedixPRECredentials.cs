/*
 * Credential set for XML serialization in which the user name, password and TpId are written as
 * attributes of the root element rather than as child elements.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    [Serializable]
    [XmlRootAttribute]
    public class EmedixPRECredentials
    {
        [XmlAttribute]
        public string Username { get; set; }

        [XmlAttribute]
        public string Password { get; set; }

        [XmlAttribute]
        public string TpId { get; set; }
    }
}

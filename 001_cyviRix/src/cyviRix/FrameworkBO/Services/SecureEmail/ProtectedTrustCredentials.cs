/*
 * XML-serializable connection settings: a URL, an optional port, a username and a password, each
 * taken from an element named like its property.
 */
using System.Xml;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Services.SecureEmail
{
    [XmlRoot]
    public class ProtectedTrustCredentials
    {
        [XmlElement]
        public string Url { get; set; }

        /// <summary>
        /// Nullable, so a document without a Port element leaves it null rather than zero.
        /// </summary>
        [XmlElement]
        public int? Port { get; set; }

        [XmlElement]
        public string Username { get; set; }

        [XmlElement]
        public string Password { get; set; }
    }
}

/*
 * Holds electronic case reporting connection settings and converts them to and from a flat XML
 * form with a settings root and one child element per value. The parsing constructor reads that
 * form back. toXML builds all seven elements from its arguments, while XMLString builds a document
 * holding only the endpoint.
 */
using System.Security;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ElectronicCaseReporting.DTO
{
    public class eCRCredentials
    {
        public string EndpointURL { get; set; }
        public string ClientID { get; set; }
        public string MachineID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string InboundID { get; set; }
        public string OutboundID { get; set; }

        public eCRCredentials () { }
        public eCRCredentials(string xml)
        {
            // A null or empty string leaves every property null. Malformed XML makes Parse throw.
            // A root not named settings, or a missing child element, yields null for the affected
            // properties rather than an error.
            if (string.IsNullOrEmpty(xml))
                return;
            XDocument doc = XDocument.Parse(xml);
            var root = doc?.Element("settings");

            // The element is read as EndpointUrl, which matches what toXML and XMLString write,
            // although the property is spelled EndpointURL.
            EndpointURL = root?.Element("EndpointUrl")?.Value;
            ClientID = root?.Element("ClientID")?.Value;
            MachineID = root?.Element("MachineID")?.Value;
            Username = root?.Element("Username")?.Value;
            Password = root?.Element("Password")?.Value;
            InboundID = root?.Element("InboundID")?.Value;
            OutboundID = root?.Element("OutboundID")?.Value;
        }
        /// <summary>
        /// Values are escaped before insertion, so the parsing constructor can read them back.
        /// The instance's own properties are not used.
        /// </summary>
        public string toXML(string endpointUrl, string clientID, string machineID, string username, string password, string inboundID, string outboundID)
        {
            return $"<settings><EndpointUrl>{SecurityElement.Escape(endpointUrl)}</EndpointUrl><ClientID>{SecurityElement.Escape(clientID)}</ClientID><MachineID>{SecurityElement.Escape(machineID)}</MachineID><Username>{SecurityElement.Escape(username)}</Username><Password>{SecurityElement.Escape(password)}</Password><InboundID>{SecurityElement.Escape(inboundID)}</InboundID><OutboundID>{SecurityElement.Escape(outboundID)}</OutboundID></settings>";
        }
        /// <summary>
        /// XElement escapes the endpoint text itself. Passing this output to the parsing
        /// constructor sets EndpointURL and leaves the other six properties null.
        /// </summary>
        public string XMLString(string endpoint)
        {
            XDocument xmlContent = new XDocument(
            new XElement("settings",
            new XElement("EndpointUrl", endpoint)));
            return xmlContent.ToString();
        }
    }
}

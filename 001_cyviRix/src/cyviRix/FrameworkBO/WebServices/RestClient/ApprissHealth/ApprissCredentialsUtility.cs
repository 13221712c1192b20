/*
 * Rewrites outbound options XML from the old layout into the credentials layout. The root
 * element's baseUrl, userName and password attributes are read once, and every state element
 * anywhere in the document becomes one config that repeats that login. The result is indented and
 * serialized with no XML declaration and no namespace attributes. IsConverted tells the two
 * layouts apart with a substring test on the raw text.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth
{
    /// <summary>
    /// Rewrites old outbound options (one login on the root element, state elements below it) into an
    /// apprissCredentials block with one config per state, as LogicoyCredentialsUtility does for Logicoy.
    /// </summary>
    public class ApprissCredentialsUtility
    {
        public bool IsConverted(string additionalOutboundXml)
        {
            // Because this is a plain substring test, the word appearing anywhere, even inside a
            // value, counts as converted; a null input throws.
            return additionalOutboundXml.Contains("apprissCredentials");
        }

        public string MigrateCredentials(string additionalOutboundXml)
        {
            XmlDocument xmlOutBoundOption = new XmlDocument();
            xmlOutBoundOption.LoadXml(additionalOutboundXml);
            ApprissCredentials credentials = new ApprissCredentials { Url = GetOption(xmlOutBoundOption, "baseUrl") };
            string userName = GetOption(xmlOutBoundOption, "userName");
            string password = GetOption(xmlOutBoundOption, "password");
            // //state matches state elements at any depth; each one needs both an abbreviation and
            // a name attribute, because reading a missing one throws.
            foreach (XmlNode node in xmlOutBoundOption.SelectNodes("//state"))
            {
                ApprissState state = new ApprissState { Abbreviation = node.Attributes["abbreviation"].Value, Name = node.Attributes["name"].Value };
                // Every state gets the same user name and password taken from the root; when there
                // are no state elements, no config is added.
                credentials.Config.Add(new ApprissConfig { State = state, UserName = userName, Password = password });
            }
            using (StringWriter stringWriter = new StringWriter())
            {
                // Mapping only the empty namespace stops XmlSerializer from adding xsi and xsd
                // attributes to the root.
                XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                using (XmlWriter writer = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                {
                    new XmlSerializer(typeof(ApprissCredentials)).Serialize(writer, credentials, noNamespaces);
                }
                return stringWriter.ToString();
            }
        }

        private static string GetOption(XmlNode node, string optionName)
        {
            XmlNode root = node.NodeType == XmlNodeType.Document ? ((XmlDocument)node).DocumentElement : node;
            // A missing attribute gives a single space instead of null or empty, so the migrated
            // URL, user name and password are never null.
            return root.Attributes != null && root.Attributes[optionName] != null ? root.Attributes[optionName].Value : " ";
        }
    }
}

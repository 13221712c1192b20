using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO;
using System.IO;
using System.Xml;

namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy
{
    /// <summary>
    /// Rewrites old outbound options, one shared login on the root element, into a
    /// logicoyCredentials block with one config per state.
    /// </summary>
    public class LogicoyCredentialsUtility
    {
        private LogicoyCredentials logicoyCredentials;

        public LogicoyCredentialsUtility()
        {
        }

        #region PUBLIC METHODS

        /// <summary>
        /// Migrate Logicioy Credentials
        /// </summary>
        /// <param name="AdditionalOutboundXml">Additional OutboundXml</param>
        /// <returns>Converted OutboundXml</returns>
        public string MigrateCredentials(string AdditionalOutboundXml)
        {
            logicoyCredentials = new LogicoyCredentials();
            XmlDocument xmlOutBoundOption = new XmlDocument();
            xmlOutBoundOption.LoadXml(AdditionalOutboundXml);

            XmlNodeList nodes;
            //Url
            string url = GetMessageOptionValue(xmlOutBoundOption, "baseUrl");
            /*****User Id****/
            string userName = GetMessageOptionValue(xmlOutBoundOption, "userName");
            //GetPassword
            string password = GetMessageOptionValue(xmlOutBoundOption, "password");
            // The "//state" search matches state elements at any depth, in document order; with
            // none found, the output has no config elements.
            nodes = xmlOutBoundOption.SelectNodes("//state");
            logicoyCredentials.Url = url;
            foreach (XmlNode node in nodes)
            {
                // A state lacking either attribute throws a NullReferenceException.
                string stateName = node.Attributes["name"].Value;
                string stateAbbrevation = node.Attributes["abbreviation"].Value;
                Config _config = new Config();
                _config.UserName = userName;
                _config.Password = password;                
                _config.State = new State(stateAbbrevation, stateName);
                logicoyCredentials.Config.Add(_config);
            }
            using (StringWriter stringWriter = new StringWriter())
            {
                // The empty namespace list stops the serializer writing xmlns:xsi and xmlns:xsd
                // attributes.
                var emptyNamepsaces = new System.Xml.Serialization.XmlSerializerNamespaces(new[] { System.Xml.XmlQualifiedName.Empty });
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(LogicoyCredentials));
                XmlWriterSettings settings = new XmlWriterSettings();
                // The declaration is left out so the result can be stored as a fragment inside
                // other XML.
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    serializer.Serialize(writer, logicoyCredentials, emptyNamepsaces);
                    // Read inside the using block; the writer may flush on dispose, so reading
                    // after it could differ.
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Check whether node contains logicoyCredentials tags to identify 
        /// whether these changes exsits or not
        /// </summary>
        /// <param name="AdditionalOutboundXml">OutboundXml</param>
        /// <returns>is Conerted</returns>
        public bool IsConverted(string AdditionalOutboundXml)
        {
            // A plain substring test: any text containing that word, even in a value, counts as
            // converted. Null input throws.
            if (AdditionalOutboundXml.Contains("logicoyCredentials"))
            {
                return true;
            }
            return false;
        }

        #endregion PUBLIC METHODS       

        #region PRIVATE HELPER METHODS

        /// <summary>
        /// Generic Method to Extract Message Option value from Node
        /// </summary>
        /// <param name="xMapping">XML Node</param>
        /// <param name="optionName">Option Name</param>
        /// <returns>Message Option value</returns>
        private string GetMessageOptionValue(XmlNode xMapping, string optionName)
        {
            XmlNode localNode = xMapping;
            // A document node has no attributes, so reading moves to its root element. A
            // declaration or comment before the root element is skipped.
            if (localNode.NodeType == XmlNodeType.Document)
            {
                localNode = ((XmlDocument)localNode).DocumentElement;
            }

            if (localNode.Attributes != null && localNode.Attributes[optionName] != null)
            {
                return localNode.Attributes[optionName].Value;
            }
            else
            {
                return " ";
            }
        }

        #endregion PRIVATE HELPER METHODS
    }
}

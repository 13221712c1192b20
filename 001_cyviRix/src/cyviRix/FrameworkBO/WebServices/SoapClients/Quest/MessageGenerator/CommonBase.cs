using System.Xml;

namespace cyviRix.FrameworkBO.WebServices.SoapClients.Quest.MessageGenerator
{
    /// <summary>
    /// Shared helpers of the HL7 message generators.
    /// </summary>
    public class CommonBase
    {
        /// <summary>
        /// The text of the first node at xPath in the message XML, or an empty string when there is none.
        /// </summary>
        public static string GetHL7FieldValue(string xPath, XmlDocument doc)
        {
            XmlNode node = doc?.SelectSingleNode(xPath);
            return node == null ? string.Empty : node.InnerText;
        }
    }
}

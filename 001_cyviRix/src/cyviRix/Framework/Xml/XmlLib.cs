using System.Security;
using System.Xml;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Escapes and unescapes text for XML and reads node text; an instance holds one loaded XML document and finds
    /// its nodes by XPath.
    /// </summary>
    public class XmlLib
    {
        private readonly XmlDocument _document = new XmlDocument();

        public XmlLib(string xml)
        {
            _document.LoadXml(xml);
        }

        /// <summary>The first node the XPath selects, or null.</summary>
        public XmlNode GetNode(string xpath)
        {
            return _document.SelectSingleNode(xpath);
        }

        public static string Escape(string text)
        {
            return text == null ? null : SecurityElement.Escape(text);
        }

        public static string Unescape(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        public static string ValueOf(XmlNode node)
        {
            return node?.InnerText;
        }
    }
}

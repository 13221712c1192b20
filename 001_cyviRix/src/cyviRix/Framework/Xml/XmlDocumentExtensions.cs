using System.Xml;

namespace cyviRix.Framework.Xml
{
    public static class XmlDocumentExtensions
    {
        /// <summary>
        /// The element at the XPath; null when the path names no element.
        /// </summary>
        public static XmlElement GetElement(this XmlDocument document, string path)
        {
            return document.SelectSingleNode(path) as XmlElement;
        }
    }
}

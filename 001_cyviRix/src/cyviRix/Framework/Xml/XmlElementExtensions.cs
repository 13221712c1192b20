using System.Xml;

namespace cyviRix.Framework.Xml
{
    public static class XmlElementExtensions
    {
        /// <summary>
        /// Appends a copy of the document's root element (imported into this element's document)
        /// as the last child; a null or empty document adds nothing.
        /// </summary>
        public static XmlNode AppendDocument(this XmlElement element, XmlDocument document)
        {
            if (document?.DocumentElement == null)
            {
                return null;
            }
            return element.AppendChild(element.OwnerDocument.ImportNode(document.DocumentElement, true));
        }
    }
}

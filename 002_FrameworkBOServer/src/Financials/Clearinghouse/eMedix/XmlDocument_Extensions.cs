/*
 * Extension helpers for building XML documents element by element and for converting them to and
 * from strings and UTF-8 byte arrays. The creation helpers append the new node before returning
 * it, so calls can be chained down a tree. The conversion helpers return null instead of throwing
 * for a null document, blank input or unparsable XML.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    public static class XmlDocument_Extensions
    {
        public static XmlElement CreateRoot(this XmlDocument doc, string ElementName)
        {
            XmlElement Result = doc.CreateElement(ElementName);
            // A document holds only one root element, so calling this on a document that already
            // has one throws.
            doc.AppendChild(Result);
            return Result;
        }
        public static XmlElement ImportChild(this XmlElement TargetChild, XmlElement ForeignElement)
        {
            // The deep import copies the foreign element into this document; the returned element
            // is that copy, and the original stays in its own document.
            XmlElement Result = TargetChild.OwnerDocument.ImportNode(ForeignElement, true) as XmlElement;
            TargetChild.AppendChild(Result);
            return Result;
        }

        public static XmlElement CreateChild(this XmlElement TargetParent, string ElementName)
        {
            XmlElement Result = TargetParent.OwnerDocument.CreateElement(ElementName);
            TargetParent.AppendChild(Result);
            return Result;
        }

        public static string XmlToString(this XmlDocument xmlDocument)
        {
            if (xmlDocument == null) return null;

            XmlWriterSettings settings = new XmlWriterSettings();
            // Omitting the declaration keeps out the encoding attribute, which would otherwise
            // claim UTF-16 because the writer targets a StringWriter.
            settings.OmitXmlDeclaration = true;
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    xmlDocument.WriteTo(xmlWriter);
                    xmlWriter.Flush();
                    return textWriter.GetStringBuilder().ToString();
                }
            }
        }

        public static XmlDocument Utf8BytesToXml(this byte[] Utf8)
        {
            string response = Encoding.UTF8.GetString(Utf8);
            if (string.IsNullOrWhiteSpace(response))
                return null;

            XmlDocument hXmlDocument = new XmlDocument(); 
           
            try
            {
                hXmlDocument.LoadXml(response);
            }
            catch (XmlException)
            {
                // Malformed XML yields null just like blank input, so callers cannot tell the two
                // cases apart.
                return null;
            }

            return hXmlDocument;
        }

        public static byte [] XmlToUtf8Bytes(this XmlDocument xmlDocument)
        {
            if (xmlDocument == null) return null;

            // Goes through XmlToString, so the bytes carry no XML declaration and no byte-order
            // mark.
            string respone = xmlDocument.XmlToString();
            return Encoding.UTF8.GetBytes(respone);
        }
    }
}

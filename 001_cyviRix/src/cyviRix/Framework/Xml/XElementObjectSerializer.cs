/*
 * Turns objects into XElements with XmlSerializer by writing into an in-memory XDocument, turns
 * XmlNodes into XElements by reparsing them, and reads objects back from XML strings.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Serializes objects to and from XML (XmlSerializer) as XElements and strings.
    /// </summary>
    public static class XElementObjectSerializer
    {
        public static XElement ToXElement<T>(T value)
        {
            return ToXElement(value, null);
        }

        public static XElement ToXElement<T>(this T value, XmlSerializerNamespaces namespaces)
        {
            var document = new XDocument();
            // The writer has to be disposed before document.Root is read, or the serialized
            // content may not yet have reached the document.
            using (XmlWriter writer = document.CreateWriter())
            {
                // The serializer is built for the static type T, not for value's runtime type.
                // Null namespaces keep XmlSerializer's default xsi and xsd declarations.
                new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
            }
            return document.Root;
        }

        public static XElement ToXElement(this XmlNode node)
        {
            // Reparsing OuterXml gives an independent copy, so later changes to the node do not
            // reach it.
            return XElement.Parse(node.OuterXml);
        }

        /// <summary>
        /// Serializes without the xsi/xsd namespace declarations.
        /// </summary>
        public static XElement ToXElementWithoutNamespaces<T>(this T value)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            return ToXElement(value, namespaces);
        }

        public static T FromXmlString<T>(this string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

/*
 * Collects XML written through a wrapped XmlWriter in a StringBuilder and hands it back as a
 * string on demand. Every Write call goes straight to that writer.
 */
using System;
using System.Text;
using System.Xml;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// An XmlWriter that writes into memory; Value is the XML written so far.
    /// </summary>
    public class XmlWriterStream : IDisposable
    {
        private readonly StringBuilder builder = new StringBuilder();
        private readonly XmlWriter writer;

        public XmlWriterStream(XmlWriterSettings settings)
        {
            writer = XmlWriter.Create(builder, settings);
        }

        /// <summary>fragment: several top-level elements may be written (ConformanceLevel.Fragment).</summary>
        public XmlWriterStream(bool fragment)
            : this(new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = fragment ? ConformanceLevel.Fragment : ConformanceLevel.Document })
        {
        }

        public string Value
        {
            get
            {
                // Buffered output only reaches the builder on Flush. Open elements are not closed,
                // so their end tags are missing from Value until WriteEndElement is called.
                writer.Flush();
                return builder.ToString();
            }
        }

        public void WriteStartElement(string localName) { writer.WriteStartElement(localName); }
        public void WriteEndElement() { writer.WriteEndElement(); }
        public void WriteAttributeString(string localName, string value) { writer.WriteAttributeString(localName, value); }
        public void WriteString(string text) { writer.WriteString(text); }
        /// <summary>
        /// WriteRaw copies data unescaped and unchecked, so it must already be well-formed XML.
        /// </summary>
        public void WriteRaw(string data) { writer.WriteRaw(data); }
        public void Dispose() { writer.Dispose(); }
    }
}

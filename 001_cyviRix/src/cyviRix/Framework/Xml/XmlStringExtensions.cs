namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Deserializes XML text (XmlSerializer), as XElementObjectSerializer.FromXmlString does.
    /// </summary>
    public static class XmlStringExtensions
    {
        public static T DeserializeFromString<T>(this string xml)
        {
            return xml.FromXmlString<T>();
        }

        /// <summary>
        /// The text with the five XML character escapes (&amp;lt; &amp;gt; &amp;quot; &amp;apos; &amp;amp;) turned back into their characters.
        /// </summary>
        public static string XmlSpecialCharactersUnescape(this string text)
        {
            return XmlLib.Unescape(text);
        }

        /// <summary>
        /// The text parsed as an XML document; null when it is empty or not well-formed XML.
        /// </summary>
        public static System.Xml.Linq.XDocument TryParse(this string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                return System.Xml.Linq.XDocument.Parse(xml);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
}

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
    }
}

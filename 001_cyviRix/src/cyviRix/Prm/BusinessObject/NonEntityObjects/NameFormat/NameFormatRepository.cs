using System.IO;
using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NameFormat
{
    /// <summary>Reads the stored template of a name format.</summary>
    public static class NameFormatRepository
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(NameFormatTemplateProperties));

        /// <summary>The template read from its XML; null for empty text.</summary>
        public static NameFormatTemplateProperties XmlToNameFormatTemplateProperties(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            using (var reader = new StringReader(xml))
            {
                return (NameFormatTemplateProperties)serializer.Deserialize(reader);
            }
        }
    }
}

using System.Xml.Linq;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Serializes a value to XML without the xsi/xsd namespace declarations; minified output has
    /// no indentation or line breaks.
    /// </summary>
    public static class XmlSerializerWithMinifier<T>
    {
        public static string ToXml(T value, bool minify)
        {
            return value.ToXElementWithoutNamespaces().ToString(minify ? SaveOptions.DisableFormatting : SaveOptions.None);
        }
    }
}

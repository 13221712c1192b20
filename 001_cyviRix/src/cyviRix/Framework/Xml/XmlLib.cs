using System.Security;
using System.Xml;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Escapes and unescapes text for XML and reads node text.
    /// </summary>
    public static class XmlLib
    {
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

using System.Linq;
using System.Xml;

namespace AppService.Core.BusinessObjects.Extensions
{
    public static class XmlUtility
    {
        /// <summary>
        /// The text without the characters XML 1.0 does not allow, trimmed; null stays null.
        /// </summary>
        public static string Clean(string value)
        {
            return value == null ? null : new string(value.Where(XmlConvert.IsXmlChar).ToArray()).Trim();
        }
    }
}

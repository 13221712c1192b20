using System;
using System.ComponentModel;
using System.Xml.Linq;
using System.Xml.XPath;

namespace AppService.Frameworks.Core.Extensions
{
    public static class XmlExtensions
    {
        /// <summary>
        /// The child element's (or else the attribute's) value as a Guid; Guid.Empty when missing or not a Guid.
        /// </summary>
        public static Guid FunnelGuid(this XElement element, string name) => Guid.TryParse(FunnelValue(element, name), out var value) ? value : Guid.Empty;

        /// <summary>
        /// The child element's (or else the attribute's) value as a bool ("true"/"false" or "1"/"0"); false when missing.
        /// </summary>
        public static bool FunnelBool(this XElement element, string name)
        {
            var text = FunnelValue(element, name)?.Trim();
            return text == "1" || (bool.TryParse(text, out var value) && value);
        }

        /// <summary>
        /// The value of the first element the XPath selects, converted to T; defaultValue when none is found or it does not convert.
        /// </summary>
        public static T GetElementValue<T>(this XDocument document, string xpath, T defaultValue)
        {
            var text = document?.XPathSelectElement(xpath)?.Value;
            if (text == null)
            {
                return defaultValue;
            }
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private static string FunnelValue(XElement element, string name) => element?.Element(name)?.Value ?? element?.Attribute(name)?.Value;
    }
}

using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Reads typed attribute and element values from XmlDocument nodes, loads XML safely and cleans text for XML.
    /// </summary>
    public static class XmlUtil
    {
        public static T GetAttributeValue<T>(this XmlElement element, string attributeName)
        {
            return GetAttributeValue(element, attributeName, default(T));
        }

        /// <summary>
        /// The attribute's value converted to T, or defaultValue when it is missing, empty or can't be converted.
        /// </summary>
        public static T GetAttributeValue<T>(this XmlElement element, string attributeName, T defaultValue)
        {
            if (element == null || !element.HasAttribute(attributeName))
            {
                return defaultValue;
            }
            return XUtil.ConvertValue(element.GetAttribute(attributeName), defaultValue);
        }

        public static T GetElementValue<T>(XmlNode node)
        {
            return XUtil.ConvertValue(node?.InnerText, default(T));
        }

        public static T GetElementValue<T>(XmlNode node, string xpath)
        {
            return GetElementValue<T>(node?.SelectSingleNode(xpath));
        }

        /// <summary>
        /// Copies the source element's attributes onto target; existing ones only when overwrite is set.
        /// </summary>
        public static void CopyAttributes(XmlElement source, XmlNode target, bool overwrite)
        {
            var targetElement = (XmlElement)target;
            foreach (XmlAttribute attribute in source.Attributes)
            {
                if (overwrite || !targetElement.HasAttribute(attribute.Name))
                {
                    targetElement.SetAttribute(attribute.Name, attribute.Value);
                }
            }
        }

        public static bool IsXml(string text)
        {
            if (string.IsNullOrWhiteSpace(text) || !text.TrimStart().StartsWith("<"))
            {
                return false;
            }
            try
            {
                SafeLoadXml(text);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads xml without resolving external entities or DTDs; an empty document for empty text.
        /// </summary>
        public static XmlDocument SafeLoadXml(string xml, XmlResolver resolver = null, XmlNameTable nameTable = null)
        {
            var document = nameTable == null ? new XmlDocument() : new XmlDocument(nameTable);
            document.XmlResolver = resolver;
            if (!string.IsNullOrEmpty(xml))
            {
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = resolver };
                using (var reader = XmlReader.Create(new System.IO.StringReader(xml), settings))
                {
                    document.Load(reader);
                }
            }
            return document;
        }

        /// <summary>
        /// Drops the characters XML 1.0 doesn't allow, but keeps the strings listed in keep.
        /// </summary>
        public static string RemoveInvalidXmlChars(string text, List<string> keep = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                string kept = keep?.Find(k => !string.IsNullOrEmpty(k) && string.CompareOrdinal(text, i, k, 0, k.Length) == 0);
                if (kept != null)
                {
                    result.Append(kept);
                    i += kept.Length - 1;
                }
                else if (XmlConvert.IsXmlChar(text[i]))
                {
                    result.Append(text[i]);
                }
                else if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
                {
                    result.Append(text[i]).Append(text[++i]);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Drops character references (&amp;#x1; ...) to characters XML 1.0 doesn't allow.
        /// </summary>
        public static string RemoveInvalidEncodedXmlChars(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return Regex.Replace(text, @"&#(x[0-9A-Fa-f]+|[0-9]+);", m =>
            {
                string number = m.Groups[1].Value;
                int code;
                bool parsed = number[0] == 'x'
                    ? int.TryParse(number.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out code)
                    : int.TryParse(number, out code);
                return parsed && (code > 0xFFFF || XmlConvert.IsXmlChar((char)code)) ? m.Value : string.Empty;
            });
        }
    }
}

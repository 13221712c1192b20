using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// Reads attribute and element values (by XPath) from LINQ to XML documents, converting them to the wanted type.
    /// </summary>
    public static class XUtil
    {
        /// <summary>
        /// The attribute's text, or null when the element or attribute is missing.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string attributeName)
        {
            return element?.Attribute(attributeName)?.Value;
        }

        public static T GetAttributeValue<T>(this XElement element, string attributeName)
        {
            return GetAttributeValue(element, attributeName, default(T));
        }

        /// <summary>
        /// The attribute's value converted to T, or defaultValue when it is missing, empty or can't be converted.
        /// </summary>
        public static T GetAttributeValue<T>(this XElement element, string attributeName, T defaultValue)
        {
            return ConvertValue(GetAttributeValue(element, attributeName), defaultValue);
        }

        /// <summary>The attribute's value converted to type, or null when it is missing, empty or can't be converted.</summary>
        public static object GetAttributeValue(XElement element, Type type, string attributeName)
        {
            string text = GetAttributeValue(element, attributeName);
            if (string.IsNullOrEmpty(text) || type == typeof(string))
            {
                return text;
            }
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Sets the attribute to the value's invariant text when it is there, or also when it is missing if create.</summary>
        public static void SetAttributeValue<T>(this XElement element, string attributeName, T value, bool create)
        {
            if (element.Attribute(attributeName) != null || create)
            {
                element.SetAttributeValue(attributeName, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The descendants (and the element itself) whose attribute attributeName has the given value.</summary>
        public static IEnumerable<XElement> GetElementsWithAttribute(this XElement element, string attributeName, string attributeValue)
        {
            return element.DescendantsAndSelf().Where(e => (string)e.Attribute(attributeName) == attributeValue);
        }

        /// <summary>The attribute of the first descendant named elementName that has it; defaultValue when none has.</summary>
        public static string GetElementWithAttributeValue(this XElement element, string elementName, string attributeName, string defaultValue)
        {
            XAttribute attribute = element.Descendants(elementName).Select(e => e.Attribute(attributeName)).FirstOrDefault(a => a != null);
            return attribute == null ? defaultValue : attribute.Value;
        }

        /// <summary>The element's content as XML text, without the element's own tags.</summary>
        public static string InnerXml(this XElement element)
        {
            return string.Concat(element.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
        }

        /// <summary>The element as an XmlDocument element.</summary>
        public static XmlElement ToXmlElement(this XElement element)
        {
            XmlDocument document = new XmlDocument();
            using (XmlReader reader = element.CreateReader())
            {
                document.Load(reader);
            }
            return document.DocumentElement;
        }

        public static bool HasAttribute(this XElement element, string attributeName)
        {
            return element?.Attribute(attributeName) != null;
        }

        /// <summary>
        /// The text of the first element the XPath selects, or null.
        /// </summary>
        public static string GetElementValue(XNode node, string xpath)
        {
            return node?.XPathSelectElement(xpath)?.Value;
        }

        public static T GetElementValue<T>(XNode node, string xpath)
        {
            return GetElementValue(node, xpath, default(T));
        }

        public static T GetElementValue<T>(XNode node, string xpath, T defaultValue)
        {
            return ConvertValue(GetElementValue(node, xpath), defaultValue);
        }

        public static T GetElementValue<T>(XNode node, string xpath, IXmlNamespaceResolver namespaceManager, T defaultValue)
        {
            return ConvertValue(node?.XPathSelectElement(xpath, namespaceManager)?.Value, defaultValue);
        }

        /// <summary>
        /// The named attribute of the first element the XPath selects, or null.
        /// </summary>
        public static string GetElementAttributeValue(XNode node, string xpath, string attributeName)
        {
            return GetAttributeValue(node?.XPathSelectElement(xpath), attributeName);
        }

        /// <summary>
        /// A namespace manager mapping prefix to the document root's default namespace (for XPath over namespaced documents).
        /// </summary>
        public static XmlNamespaceManager GetDefaultNamespaceManager(XDocument document, string prefix)
        {
            var manager = new XmlNamespaceManager(new NameTable());
            manager.AddNamespace(prefix, document.Root?.GetDefaultNamespace().NamespaceName ?? string.Empty);
            return manager;
        }

        /// <summary>
        /// Parses xml; null when it is empty or not well formed (then the error is shown when showError is set).
        /// </summary>
        public static XElement TryParse(string xml, bool showError = false, IWin32Window owner = null)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                return XElement.Parse(xml);
            }
            catch (XmlException ex)
            {
                if (showError && Environment.UserInteractive)
                {
                    MessageBox.Show(owner, ex.Message, "XML error");
                }
                return null;
            }
        }

        internal static T ConvertValue<T>(string text, T defaultValue)
        {
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (type == typeof(string))
                {
                    return (T)(object)text;
                }
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, text, true);
                }
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return (T)converter.ConvertFromInvariantString(text);
                }
                return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is NotSupportedException || ex is OverflowException)
            {
                return defaultValue;
            }
        }
    }
}

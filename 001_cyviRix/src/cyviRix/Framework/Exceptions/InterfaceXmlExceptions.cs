using System;
using System.Xml;

namespace cyviRix.Framework.Exceptions
{
    /// <summary>
    /// Errors of the interface XML export as the XML document returned to the caller:
    /// &lt;Error Code="..."&gt;message&lt;/Error&gt;.
    /// </summary>
    public static class InterfaceXmlExceptions
    {
        public static XmlDocument FormatError(string code, string message)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement error = doc.CreateElement("Error");
            error.SetAttribute("Code", code);
            error.InnerText = message;
            doc.AppendChild(error);
            return doc;
        }

        /// <summary>The exception's message as an error document, with the exception's type.</summary>
        public static XmlDocument GetException(Exception ex)
        {
            XmlDocument doc = FormatError("-1", ex.Message);
            doc.DocumentElement.SetAttribute("Type", ex.GetType().FullName);
            return doc;
        }
    }
}

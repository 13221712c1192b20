using System;
using System.Linq;
using System.Net;
using System.Xml;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A message's type-specific part (task, refill, telephone call, ...): the text it adds to the message, as HTML.
    /// </summary>
    public interface IMessageImpl
    {
        string GetContentAsHtml();
    }

    /// <summary>The HTML of a message part's texts: each non-empty text encoded, its line breaks kept, one paragraph per text.</summary>
    public static class MessageContentHtml
    {
        public static string Of(params string[] texts)
        {
            return string.Join("<br/>", texts.Where(text => !string.IsNullOrWhiteSpace(text))
                .Select(text => WebUtility.HtmlEncode(text.Trim()).Replace("\r\n", "<br/>").Replace("\n", "<br/>")));
        }

        /// <summary>The text of an XML document (its elements' text), or the string itself when it is no XML.</summary>
        public static string OfXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return string.Empty;
            }
            try
            {
                var document = new XmlDocument();
                document.LoadXml(xml);
                return Of(document.DocumentElement.InnerText);
            }
            catch (XmlException)
            {
                return Of(xml);
            }
        }
    }
}

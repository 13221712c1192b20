/*
 * Packs a REST request description into an XML contents element. The element holds the endpoint,
 * then one header element for each header value, then one queryString element for each query
 * value, then an optional Base64 body. A key with several values gives several elements with the
 * same key. For example, Accept with two values gives two header elements, in that order.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace FrameworkBO.WebServices.RestClients.CommonWell
{
    public class NorsaViaRestMessage
    {
        public static XElement CreateContentsMessage(string endpoint, NameValueCollection headers = null, NameValueCollection queryStrings = null, string body = "")
        {
            // Parsing a literal gives an empty root element to append children to.
            var contents = XElement.Parse("<contents/>");

            contents.Add(new XElement("endpoint", endpoint));

            if (headers != null)
            {
                // The nested from flattens each key's values into key/value pairs, one pair per
                // value, in collection order.
                var headersList = from string k in headers.AllKeys
                                  from string v in headers.GetValues(k)
                                  select new { key = k, value = v };

                foreach (var h in headersList)
                    contents.Add(new XElement("header", new XElement("key", h.key), new XElement("value", h.value)));
            }
            if (queryStrings != null)
            {
                var queryStringList = from string k in queryStrings.AllKeys
                                      from string v in queryStrings.GetValues(k)
                                      select new { key = k, value = v };
                foreach (var q in queryStringList)
                    contents.Add(new XElement("queryString", new XElement("key", q.key), new XElement("value", q.value)));
            }

            // A null or empty body adds no body element, so the default empty body produces none.
            if (!String.IsNullOrEmpty(body))
                contents.Add(new XElement("body", FrameworkBO.Util.Base64Tools.Base64Encode(body)));

            return contents;
        }
    }
}

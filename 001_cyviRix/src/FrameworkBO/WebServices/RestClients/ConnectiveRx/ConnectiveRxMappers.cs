/*
 * Converts between eCareRequest objects and the ConnectiveRx XML text. ConnectiveRxRepository
 * serializes the request here before base64-encoding it, and it parses the body of a 200 reply
 * here. Both methods return an empty string instead of null when there is nothing to send or read.
 */
using FrameworkBO.WebServices.RestClients.ConnectiveRx.DTO;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace FrameworkBO.WebServices.RestClients.ConnectiveRx
{ 
    public class ConnectiveRxMappers
    {
        public static string SerializeObjectToXml(eCareRequest requestDTO)
        {
            XmlSerializer xsSubmit = new XmlSerializer(typeof(eCareRequest));
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Registering the empty prefix keeps the serializer from adding the xsi and xsd
            // namespace declarations to the root element.
            ns.Add("", "");
            
            string xml = "";
            using (StringWriter sww = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = true };
                using (XmlWriter writer = XmlWriter.Create(sww, settings))
                {
                    xsSubmit.Serialize(writer, requestDTO, ns);
                    xml = sww.ToString();
                    // A request whose properties are all null serializes to the bare empty root,
                    // which counts as nothing to send and yields an empty string.
                    if(!string.IsNullOrEmpty(xml) && xml != "<eCareRequest />")
                    {
                        return xml;
                    }
                }
            }
            return "";
        }

        public static string ParseResponse(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                XElement root = XElement.Parse(xml);
                string statusCode = "";
                        
                if (root.Descendants("status").Any())
                {
                    statusCode = root.Descendants("status").FirstOrDefault()?.Attribute("code")?.ToString();
                }
                
                // Only the first BRIEF_HTML element is read, and a reply without one returns an
                // empty string.
                if (root.Descendants("BRIEF_HTML").Any())
                {
                    string responseHTML = root.Descendants("BRIEF_HTML").FirstOrDefault().Value;
                    // Only a trailing CDATA end marker is stripped: a value ending in "]]>" loses
                    // its last three characters.
                    if (responseHTML.Substring(responseHTML.Length-3).Contains("]]>"))
                    {
                        return responseHTML.Substring(0,responseHTML.Length-3);
                    }

                    return responseHTML;
                }               
            }
            return "";
        }
    }
}

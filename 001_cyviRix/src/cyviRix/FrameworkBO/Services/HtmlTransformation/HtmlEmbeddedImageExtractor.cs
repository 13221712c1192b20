/*
 * Turns inline base64 images in an XHTML string into separate attachments referenced by content
 * id. PartsFromMessage parses the string as XML and selects every img src attribute under the html
 * root. It rewrites each matching data URI in the parsed document to "cid:" plus a generated name,
 * collecting an attachment for each, and then serializes the altered document. Because the
 * attributes are changed on the shared document, serialization has to run after the rewrite step.
 * Input that is not well-formed XML fails at parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using cyviRix.FrameworkBO.Services.HtmlTransformation.Interfaces;
using cyviRix.FrameworkBO.Services.HtmlTransformation.Models;

namespace cyviRix.FrameworkBO.Services.HtmlTransformation
{
    public class HtmlEmbeddedImageExtractor : IHtmlEmbeddedImageExtractor
    {
        public HtmlEmbeddedImageParts PartsFromMessage(string htmlString)
        {
            XmlDocument xmlMessageDoc = GetXmlDocumentFromHtmlString(htmlString);

            XmlNodeList imgSrcAttributes = GetImgSrcAttributes(xmlMessageDoc);
            List<HtmlEmbeddedImageParts.HtmlImageAttachment> outputHtmlAttachments = AlterXmlAttributesAndCreateAttachments(imgSrcAttributes);

            string outputMessage = GetStringMessageFromXml(xmlMessageDoc);
            return new HtmlEmbeddedImageParts(outputMessage, outputHtmlAttachments);
        }

        public string GetStringMessageFromXml(XmlDocument xmlMessage)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                {
                    xmlMessage.WriteTo(xmlWriter);
                    // Flush pushes any output buffered in the XML writer into the string writer
                    // before its text is read; without it the returned string could be incomplete.
                    xmlWriter.Flush();
                    return stringWriter.GetStringBuilder().ToString();
                }
            }
        }

        /// <summary>
        /// Converts base64 text to bytes and reads them as UTF-8; Convert.FromBase64String throws
        /// FormatException on malformed input.
        /// </summary>
        public static string DecodeBase64(string base64EncodedString)
        {
            byte[] base64EncodedBytes = System.Convert.FromBase64String(base64EncodedString);
            string result = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
            return result;
        }

        /// <summary>
        /// LoadXml requires a well-formed document, so HTML that is not also valid XML, such as an
        /// unclosed br tag, throws XmlException here.
        /// </summary>
        public XmlDocument GetXmlDocumentFromHtmlString(string htmlString)
        {
            XmlDocument xmlMessageDoc = new XmlDocument();
            xmlMessageDoc.LoadXml(htmlString);
            return xmlMessageDoc;
        }

        public List<HtmlEmbeddedImageParts.HtmlImageAttachment> AlterXmlAttributesAndCreateAttachments(XmlNodeList imageSourceAttributes)
        {
            // No src attributes gives null, while src attributes none of which hold a data URI
            // give an empty list.
            if (imageSourceAttributes.Count == 0)
            {
                return null;
            }

            List<HtmlEmbeddedImageParts.HtmlImageAttachment> outputHtmlAttachments = new List<HtmlEmbeddedImageParts.HtmlImageAttachment>(imageSourceAttributes.Count);

            int counter = 0;
            foreach (XmlNode imageSourceAttribute in imageSourceAttributes)
            {
                // The counter advances for every src, matched or not, so names follow position: a
                // data URI in the third img becomes image00000003 even if the first two were plain
                // URLs.
                counter++;
                
                // Only bmp, tiff, png, jpeg, jpg and gif data URIs are extracted. A src that is a plain
                // URL, or that holds more than one match, is left unchanged.
                MatchCollection srcMatches = Regex.Matches(imageSourceAttribute.Value, @"data:image\/(bmp|tiff|png|jpeg|jpg|gif);base64,([A-Za-z0-9+\/=]*)");
                if ((srcMatches.Count == 1) && (srcMatches[0].Groups.Count == 3))
                {
                    string imageName = "image" + counter.ToString("D8"); // zero-padded

                    outputHtmlAttachments.Add(AppendAttachment(imageName, srcMatches));

                    // The attribute is rewritten on the document node itself, which is what
                    // PartsFromMessage later serializes.
                    imageSourceAttribute.Value = "cid:" + imageName;
                }
            }

            return outputHtmlAttachments;
        }

        public XmlNodeList GetImgSrcAttributes(XmlDocument xmlMessage)
        {
            // Returns null unless the document has exactly one root element; the XPath below also
            // expects that root to be named html.
            if ((xmlMessage.SelectNodes("*").Count != 1))
            {
                return null;
            }

            string nameSpace = xmlMessage.SelectNodes("*")[0].NamespaceURI;

            // xmlns or xmlns="" => no namespace
            if (nameSpace.Length == 0)
            {
                return xmlMessage.SelectNodes("html/descendant::img/@src");
            }
            else
            {
                // XPath 1.0 cannot match namespaced elements without a prefix, so the root's
                // namespace is bound to the prefix foo and used on both html and img.
                XmlNamespaceManager xmlNsManager = new XmlNamespaceManager(new NameTable());
                xmlNsManager.AddNamespace("foo", nameSpace);

                return xmlMessage.SelectNodes("foo:html/descendant::foo:img/@src", xmlNsManager);
            }
        }

        /// <summary>
        /// For a png match in the first image this yields the file name image00000001.png, the MIME
        /// type image/png and the literal "inline". The data stays base64, and the bare name is
        /// passed again, the same string written after cid: in src.
        /// </summary>
        public HtmlEmbeddedImageParts.HtmlImageAttachment AppendAttachment(string imageName, MatchCollection matches)
        {
            string extension = matches[0].Groups[1].Value; // e.g. png
            string base64EncodedData = matches[0].Groups[2].Value; // e.g. iVBORw0KGg etc

            // The MIME type is built from the matched extension, with jpg mapped to
            // "image/jpeg".
            return new HtmlEmbeddedImageParts.HtmlImageAttachment(imageName + "." + extension, base64EncodedData, "image/" + (extension == "jpg" ? "jpeg" : extension), "inline", imageName);
        }
    }
}

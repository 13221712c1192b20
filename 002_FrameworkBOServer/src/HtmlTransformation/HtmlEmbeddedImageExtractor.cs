/*
 * Turns an XHTML message string into a rewritten message plus image attachments taken from inline
 * base64 data URIs. PartsFromMessage parses the string as XML and selects each src attribute of
 * img elements under the html root. It rewrites each matching attribute in place to a cid:
 * reference while building an attachment, then serializes the same document back to a string.
 * Because the attributes are edited inside the shared XmlDocument, serialization has to come after
 * the rewrite step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using cyviRix.FrameworkBO.Services.HtmlTransformation.Interfaces;
using cyviRix.FrameworkBO.Services.HtmlTransformation.Models;

namespace FrameworkBO.Server.HtmlTransformation
{
    public class HtmlEmbeddedImageExtractor : IHtmlEmbeddedImageExtractor
    {
        public HtmlEmbeddedImageParts PartsFromMessage(string htmlString)
        {
            var xmlMessageDocument = GetXmlDocumentFromHtmlString(htmlString);
            var imageSourceAttributes = GetImgSrcAttributes(xmlMessageDocument);
            var attachments = AlterXmlAttributesAndCreateAttachments(imageSourceAttributes);

            return new HtmlEmbeddedImageParts
            (
                GetStringMessageFromXml(xmlMessageDocument),
                attachments
            );
        }

        public string GetStringMessageFromXml(XmlDocument xmlMessage)
        {
            using var stringWriter = new StringWriter();
            using var xmlTextWriter = XmlWriter.Create(stringWriter);
            xmlMessage.WriteTo(xmlTextWriter);
            // The XmlWriter buffers its output, so it is flushed before the StringWriter's text is
            // read; otherwise the returned string could be incomplete.
            xmlTextWriter.Flush();
            return stringWriter.GetStringBuilder().ToString();
        }

        public static string DecodeBase64(string base64EncodedString)
        {
            // Invalid base64 input throws FormatException; valid bytes are read as UTF-8 text.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedString);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        public XmlDocument GetXmlDocumentFromHtmlString(string htmlString)
        {
            var xmlDocument = new XmlDocument();
            // LoadXml needs well-formed XML, so ordinary HTML with unclosed tags such as br makes
            // it throw XmlException.
            xmlDocument.LoadXml(htmlString);
            return xmlDocument;
        }

        public List<HtmlEmbeddedImageParts.HtmlImageAttachment> AlterXmlAttributesAndCreateAttachments(XmlNodeList imageSourceAttributes)
        {
            if (imageSourceAttributes.Count == 0) return null;

            var attachments = new List<HtmlEmbeddedImageParts.HtmlImageAttachment>(imageSourceAttributes.Count);

            var imageFileNumber = 0;

            foreach (XmlNode childNode in imageSourceAttributes)
            {
                // The counter advances for every attribute, including skipped ones, so names
                // follow document position: if the second src is an ordinary URL, the third
                // becomes image00000003 and no image00000002 exists.
                imageFileNumber = imageFileNumber + 1;
                var matches = Regex.Matches(childNode.Value, "data:image\\/(bmp|tiff|png|jpeg|jpg|gif);base64,([A-Za-z0-9+\\/=]*)");

                // Attributes with no data URI, or with more than one, are left unchanged.
                if (matches.Count != 1 || matches[0].Groups.Count != 3) continue;

                var imageName = "image" + imageFileNumber.ToString("D8");
                attachments.Add(AppendAttachment(imageName, matches));
                // The whole attribute value is replaced, not only the matched part.
                childNode.Value = "cid:" + imageName;
            }

            return attachments;
        }

        public XmlNodeList GetImgSrcAttributes(XmlDocument xmlMessage)
        {
            if (xmlMessage.SelectNodes("*").Count != 1) return null;

            var nameSpace = xmlMessage.SelectNodes("*")[0].NamespaceURI;

            // XPath 1.0 has no default namespace, so when the root is in a namespace such as the
            // XHTML one, a prefix is bound to it for the query; the root must be named html either
            // way.
            if (nameSpace.Length == 0) return xmlMessage.SelectNodes("html/descendant::img/@src");

            var nameSpaceManager = new XmlNamespaceManager(new NameTable());
            nameSpaceManager.AddNamespace("foo", nameSpace);
            return xmlMessage.SelectNodes("foo:html/descendant::foo:img/@src", nameSpaceManager);
        }

        public HtmlEmbeddedImageParts.HtmlImageAttachment AppendAttachment(string imageName, MatchCollection matches)
        {
            var imageType = matches[0].Groups[1].Value; // Should be: bmp, tiff, png, jpeg, jpg, or gif
            var imageData = matches[0].Groups[2].Value; // Base 64 encoded image.

            // Given jpg, the MIME type becomes image/jpeg: image00000003 of type jpg gives file
            // image00000003.jpg, type image/jpeg, and the bare name, which equals the cid: value
            // written into the src.
            return new HtmlEmbeddedImageParts.HtmlImageAttachment($"{imageName}.{imageType}", imageData,
                $"image/{(imageType == "jpg" ? "jpeg" : imageType)}",
                "inline", imageName);
        }
    }
}

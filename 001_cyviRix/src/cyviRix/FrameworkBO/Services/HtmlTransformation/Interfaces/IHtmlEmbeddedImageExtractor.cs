using cyviRix.FrameworkBO.Services.HtmlTransformation.Models;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace cyviRix.FrameworkBO.Services.HtmlTransformation.Interfaces
{
    /// <summary>
    /// Splits an HTML template into markup plus image attachments for its Base64 embedded images.
    /// </summary>
    public interface IHtmlEmbeddedImageExtractor
    {

        /// <summary>
        /// Takes an Html document with Base64 encoded embedded images and builds
        /// an Xml document collecting xml nodes of those src attributes while
        /// replacing that embedded data with a url token.
        /// </summary>
        /// <param name="imageSourceAttributes"></param>
        /// <returns></returns>
        List<Models.HtmlEmbeddedImageParts.HtmlImageAttachment> AlterXmlAttributesAndCreateAttachments(XmlNodeList imageSourceAttributes);

        /// <summary>
        /// sub-function
        /// Split-out so that content in here can be tested using known beginning and ends to base 64
        /// encoded data.
        /// </summary>
        /// <param name="imageName"></param>
        /// <param name="matches"></param>
        /// <returns></returns>
        HtmlEmbeddedImageParts.HtmlImageAttachment AppendAttachment(String imageName, MatchCollection matches);

        /// <summary>
        /// Selects the src attributes of img elements that are later rewritten to token urls.
        /// </summary>
        XmlNodeList GetImgSrcAttributes(XmlDocument xmlMessage);

        string GetStringMessageFromXml(XmlDocument xmlMessage);

        /// <summary>
        /// The HTML must parse as XML for the extraction that follows.
        /// </summary>
        XmlDocument GetXmlDocumentFromHtmlString(string htmlString);

        /// <summary>
        /// Takes the email template Html Document, extracts embedded Base64 encoded image nodes and
        /// replaces them with token urls alters image src to point to token url, encodes decodes.
        /// Alters Html to reference those Urls
        /// </summary>
        /// <param name="htmlString"></param>
        /// <returns></returns>
        HtmlEmbeddedImageParts PartsFromMessage(string htmlString);

    }
}

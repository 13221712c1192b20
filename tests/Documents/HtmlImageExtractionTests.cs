/*
 * Exercises HtmlEmbeddedImageExtractor.PartsFromMessage. It parses the message as XML, turns each
 * img whose src is a base64 data URI into an inline attachment, and rewrites that src to a cid:
 * reference while leaving other sources as they are. Each attachment's number is the img's
 * position among all img elements, padded to eight digits. The file extension is the MIME subtype
 * as written.
 */
using System.Linq;
using cyviRix.FrameworkBO.Services.HtmlTransformation;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// HTML image extraction: inline data-URI images of a message become cid: references and inline attachments.
    /// </summary>
    public class HtmlImageExtractionTests
    {
        [Fact]
        public void DataUriImagesBecomeInlineAttachmentsAndOtherSourcesStay()
        {
            // The data-URI image is the second img, so its number is 2 even though it is the only
            // one extracted.
            var html = "<html><body><p>Hi</p><img src=\"http://clinic.example.org/logo.png\"/><img src=\"data:image/png;base64,iVBORw0KGgo=\"/></body></html>";

            var parts = new HtmlEmbeddedImageExtractor().PartsFromMessage(html);

            var attachment = Assert.Single(parts.HtmlAttachments);
            Assert.Equal("image00000002.png", attachment.FileName);
            Assert.Equal("iVBORw0KGgo=", attachment.Base64Content);
            Assert.Equal("image/png", attachment.Type);
            Assert.Equal("inline", attachment.Disposition);
            // The CID is the file name without its extension.
            Assert.Equal("image00000002", attachment.CID);
            Assert.Contains("src=\"cid:image00000002\"", parts.HtmlContent);
            Assert.Contains("src=\"http://clinic.example.org/logo.png\"", parts.HtmlContent);
            // No base64 payload is left in the rewritten HTML.
            Assert.DoesNotContain("base64", parts.HtmlContent);
        }

        [Fact]
        public void NamespacedHtmlIsSearchedAndMalformedHtmlIsRefused()
        {
            // The XHTML default namespace does not hide the img elements from the search.
            var parts = new HtmlEmbeddedImageExtractor().PartsFromMessage("<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><img src=\"data:image/gif;base64,R0lGOD==\"/></body></html>");
            Assert.Equal("image/gif", Assert.Single(parts.HtmlAttachments).Type);

            // A relative src is not a data URI, so nothing is extracted.
            Assert.Empty(new HtmlEmbeddedImageExtractor().PartsFromMessage("<html><body><img src=\"x.png\"/></body></html>").HtmlAttachments);
            // An unclosed br is not well-formed XML, so parsing throws rather than returning
            // parts.
            Assert.ThrowsAny<System.Xml.XmlException>(() => new HtmlEmbeddedImageExtractor().PartsFromMessage("<html><body><br></body></html>"));
        }

        [Fact]
        public void JpegDataUriImagesBecomeJpegAttachments()
        {
            var parts = new HtmlEmbeddedImageExtractor().PartsFromMessage("<html><body><img src=\"data:image/jpeg;base64,/9j/4AAQ\"/><img src=\"data:image/jpg;base64,/9j/4AAQ\"/></body></html>");

            // Both images are data URIs, numbered 1 and 2; each extension keeps the subtype as
            // written, jpeg or jpg.
            Assert.Equal(new[] { "image00000001.jpeg", "image00000002.jpg" }, parts.HtmlAttachments.Select(a => a.FileName));
            // The MIME type, however, is image/jpeg for both.
            Assert.All(parts.HtmlAttachments, a => Assert.Equal("image/jpeg", a.Type));
            Assert.DoesNotContain("base64", parts.HtmlContent);
        }
    }
}

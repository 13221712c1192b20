using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using FrameworkBO.Host;
using FrameworkBO.Server.PDF;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// The PDF tools, resolved from the start's container: the server's PDF factory starts the PDF library with
    /// the licence of the product parameters and hands out the tool that counts a document's pages and loads and
    /// saves it.
    /// </summary>
    [Collection("Start")]
    public class PdfToolsTests
    {
        [Fact]
        public void ServerPdfToolCountsPagesAndSavesWhatItLoads()
        {
            byte[] pdf;
            using (var stream = new MemoryStream())
            {
                var document = new iTextSharp.text.Document();
                iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new iTextSharp.text.Paragraph("Page one"));
                document.NewPage();
                document.Add(new iTextSharp.text.Paragraph("Page two"));
                document.Close();
                pdf = stream.ToArray();
            }

            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var factory = scope.GetService<IPdfUtilFactory>();
                Assert.IsType<ServerFoxitServiceFactory>(factory);
                var tool = factory.CreateAsync().Result;
                Assert.Equal(2, tool.GetPageCount(pdf, null));
                var saved = tool.SaveToBytes(tool.Load(pdf, null), foxit.pdf.PDFDoc.SaveFlags.e_SaveFlagNoOriginal);
                Assert.Equal(2, tool.GetPageCount(saved, null));
            }
        }
    }
}

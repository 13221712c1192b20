/*
 * Checks that the container's template generator, given only the host's database connection and
 * two Uids, turns a saved visit and a saved RTF template into HTML that holds the template's text
 * and into bytes that begin like a PDF.
 */
using System;
using System.IO;
using System.Text;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    [Collection("Start")]
    public class TemplateGeneratorHtmlPdfTests
    {
        // The container's template generator renders a stored template for a saved visit as HTML and as a PDF.
        [Fact]
        public void AStoredTemplateIsRenderedForTheVisitAsHtmlAndPdf()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var oc = new ObjectContext();
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.VisitDate = new DateTime(2026, 2, 3);
                ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).CreateObject();
                template.Name = "Visit reminder";
                template.RootObjectType = "Visit";
                template.Template = @"{\rtf1\ansi Please bring your insurance card.\par}";
                // Saving comes first because the generator is handed only the connection and the
                // two Uids, not this context.
                oc.SaveChanges();

                var generator = server.Container.GetInstance<ITemplateGenerator>();
                var db = server.RuntimeContext.DBConnection;
                string html = generator.GenerateHtmlFromTemplate(db, visit.VisitUid, template.FormattingTemplateUid);
                byte[] pdf = generator.GeneratePdfFromTemplateWithErrorLogging(db, visit.VisitUid, template.FormattingTemplateUid, "jdoe", "");

                Assert.Contains("Please bring your insurance card.", html);
                // A PDF file starts with the ASCII bytes %PDF, so the first four bytes are enough
                // to tell the output is a PDF rather than RTF or HTML.
                Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            }
        }
    }
}

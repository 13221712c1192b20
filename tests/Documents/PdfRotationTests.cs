/*
 * Checks that rotating a stored PDF attachment rewrites its content with the page rotation
 * increased. The test saves an attachment whose raw content is a one-page PDF built with
 * iTextSharp, then rotates it twice through PrmPDF against a DBContext. After each turn,
 * PageRotation reloads the raw content in a fresh ObjectContext and reads page 1's rotation, so
 * the check sees only what was written to the database.
 */
using System;
using System.IO;
using cyviRix.ApplicationServer.Images;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class PdfRotationTests
    {
        // A stored PDF attachment turned a quarter turn is saved with its page rotated 90 degrees; turning it again adds
        // to the page's rotation.
        [Fact]
        public void PdfAttachmentIsSavedWithItsPagesRotated()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Attachment attachment = new AttachmentFactory(context).CreateObject();
                byte[] pdf = OnePagePdf();
                // The size is taken from the byte array so the attachment's recorded size matches
                // the raw content created on the next line, which is created under the same
                // AttachmentUid.
                attachment.AttachmentContentSize = pdf.Length;
                new RawAttachmentFactory(context).CreateObject(attachment.AttachmentUid).AttachmentContent = pdf;
                // Saved before rotating so the rows exist when RotateDocument reaches them through
                // the separate DBContext below.
                context.SaveChanges();
                var database = new DBContext("127.0.0.1", "cyviRix");

                using (var rotator = new PrmPDF())
                {
                    // Only the first call's return value is asserted; the second call's return is
                    // ignored and only its effect on the stored rotation is checked.
                    Assert.True(rotator.RotateDocument(database, attachment.AttachmentUid, RotationOption.Rotate90));
                    Assert.Equal(90, PageRotation(attachment.AttachmentUid));
                    rotator.RotateDocument(database, attachment.AttachmentUid, RotationOption.Rotate90);
                }

                // Read after the rotator is disposed; 180 is the second quarter turn of 90 added
                // to the first.
                Assert.Equal(180, PageRotation(attachment.AttachmentUid));
            }
        }

        private static int PageRotation(Guid attachmentUid)
        {
            // A new ObjectContext makes the content come from the database rather than from
            // objects cached by the test's own context.
            byte[] content = new RawAttachmentFactory(new ObjectContext()).FindObject(attachmentUid).AttachmentContent;
            // PdfReader numbers pages from 1, so this reads the document's only page.
            return new PdfReader(content).GetPageRotation(1);
        }

        private static byte[] OnePagePdf()
        {
            using (var stream = new MemoryStream())
            {
                var document = new Document(PageSize.Letter);
                PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new Paragraph("Scanned referral"));
                document.Close();
                // ToArray is taken after Close because Close finishes writing the PDF into the
                // stream; ToArray still works on a closed MemoryStream.
                return stream.ToArray();
            }
        }
    }
}

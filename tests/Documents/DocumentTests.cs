/*
 * Exercises the document helpers one at a time. Covered are making a note ready as a PDF, filing
 * an attachment into document linking, printing, and formatting observations and procedure notes.
 * Also covered are converting between HTML, RTF and text, building fax pages from images and ink,
 * print parameters, empty page removal, mobile image bytes and letter data. Most tests start the
 * server for its database and build patient and attachment rows in one ObjectContext. The image
 * tests draw their PNG content with Png and judge the output by size and pixel brightness.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using FrameworkBO.Util;
using FrameworkBO.Util.AttachmentOutput;
using FrameworkBO.Util.DocumentLinking;
using FrameworkBO.Util.Observation;
using Neo.Core;
using TXTextControl;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class DocumentTests
    {
        [Fact]
        public void RtfNoteIsMadeReadyAsAPdfCarryingThePatientsDisclosureHeader()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Patient patient = new PatientFactory(oc).CreateObject();
                // The report caption is what the disclosure header prints for the patient.
                patient.ReportCaption = "Lovelace, Ada";
                oc.SaveChanges();
                // A minimal RTF document with one paragraph of note text.
                byte[] note = Encoding.UTF8.GetBytes(@"{\rtf1\ansi Knee pain improving with therapy.\par}");

                // MakeReady takes the patient uid, the file name, the raw bytes, a signer name and
                // a date, and returns a converted file.
                var ready = new AttachmentOutputMakeReadyService().MakeReady(oc, patient.PatientUid, "note.rtf", note, "Dr Jones", new NeoDate(2026, 5, 4));

                // The .rtf extension is replaced by .pdf, and the bytes start with the PDF
                // signature.
                Assert.Equal("note.pdf", ready.FileNameWithExtension);
                Assert.Equal("%PDF-", Encoding.ASCII.GetString(ready.AttachmentBytes, 0, 5));
                // Loading the PDF back into a text control gives plain text to search. The header
                // holds the caption, the word vd and the given date written month-day-year with
                // dashes, followed by the note text.
                using (var pdf = new PrmServerTextControl())
                {
                    pdf.Load(ready.AttachmentBytes, BinaryStreamType.AdobePDF);
                    Assert.Contains("Lovelace, Ada vd 05-04-2026", pdf.Text);
                    Assert.Contains("Knee pain improving with therapy.", pdf.Text);
                }
            }
        }

        [Fact]
        public void AttachmentFiledIntoDocumentLinkingGetsAThumbnailAndAnUnlinkedDocument()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                // The raw content is linked through the Attachment property rather than a shared
                // uid, and nothing is saved before the send.
                Attachment attachment = new AttachmentFactory(oc).CreateObject();
                RawAttachment raw = new RawAttachmentFactory(oc).CreateObject();
                raw.Attachment = attachment;
                // A 400 by 200 image, whose thumbnail scales the longer side to 96, giving 96 by
                // 48.
                raw.AttachmentContent = Png(400, 200);
                Guid folder = Guid.NewGuid();

                // SendAttachment returns the uid of the unlinked document it creates in the same
                // context and writes the thumbnail onto the attachment.
                Guid unlinkedUid = new SendAttachmentToDocumentLinking().SendAttachment(oc, attachment, folder);

                UnlinkedDocument unlinked = new UnlinkedDocumentFactory(oc).FindObject(unlinkedUid);
                Assert.Equal(attachment.AttachmentUid, unlinked.AttachmentUid);
                Assert.Equal(folder, unlinked.DocumentLinkingFolderTypeUid);
                using (var thumbnail = new Bitmap(new MemoryStream(attachment.ThumbnailAttachmentContent)))
                {
                    Assert.Equal(new Size(96, 48), thumbnail.Size);
                }
            }
        }

        [Fact]
        public void PrintingRefusesContentThatIsNoPdfAndNamesWhy()
        {
            // Runs without a server. Bytes that are not a PDF give a failed result whose message
            // carries the print library's error code and text.
            var result = PDFPrintingNet.Print(Encoding.ASCII.GetBytes("not a pdf"), new PrinterSettings(), "chart.pdf");

            Assert.False(result.IsSuccess);
            Assert.Equal("PDFPrintingNet Print error code InvalidPdf Invalid pdf", result.ResultMessage);
        }

        [Fact]
        public void VitalsAndProcedureNotesAreWrittenForDisplay()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                // Blood pressure joins its two metric values with a slash and adds the unit.
                Assert.Equal("120/80 mmHg", ObservationFormatter.FormatValue(Vital(oc, SystemGuid.Control_Type_Blood_Pressure, 120m, 80m), false, true, false, false));
                // Weight in kilograms is followed by its pound value: 80 kg is 176.37 lb, and the
                // 0.37 lb remainder times 16 gives 5.9 oz.
                Assert.Equal("80 kg (176 lbs 5.9 oz)", ObservationFormatter.FormatValue(Vital(oc, SystemGuid.Control_Type_Weight, 80m, null), true, true, false, true));
            }

            // One level-1 procedure with notes and a medication child, plus a level-1 node of the
            // internal plan notes type.
            string dpn = "<Dpn><current>"
                + "<Node Level=\"1\" Name=\"Knee injection\" Notes=\"left\"><Node Level=\"2\" Name=\"Medication\" SelectionDisplayValue=\"Kenalog\"/></Node>"
                + "<Node Level=\"1\" Name=\"Internal\" NodeType=\"" + SystemGuid.DpnNodeTypePlanInternalNotesUid + "\" SelectionDisplayValue=\"billing\"/>"
                + "</current></Dpn>";
            // The notes go in parentheses after the procedure name, and the child is written as
            // name, colon, value. The internal notes node is left out, and the line ends with a
            // newline tag.
            Assert.Equal("Knee injection (left): Medication: Kenalog<newline/>", DpnTextFormatter.GetDynamicProcedureNote(dpn, false, false, true));
            // With the first flag set, the same note gives an empty string.
            Assert.Equal("", DpnTextFormatter.GetDynamicProcedureNote(dpn, true, false, true));
        }

        [Fact]
        public void TextDocumentsConvertBetweenHtmlRtfAndTextAndCarryHyperlinks()
        {
            // Each HTML paragraph becomes an RTF paragraph, so text extraction yields one line per
            // paragraph.
            string rtf = TXTextControlUtil.ConvertHtmlToRtf("<p>Take two tablets</p><p>after meals</p>");
            Assert.StartsWith(@"{\rtf1", rtf);
            Assert.Equal(new[] { "Take two tablets", "after meals" }, Lines(cyviRix.Framework.RTF.RTF.Rtf2Text(rtf)));
            Assert.Contains("<p>Take two tablets</p>", TXTextControlUtil.ConvertRtfToHtml(rtf));
            // A null text gives an empty string, not an empty RTF document.
            Assert.Equal("", TXTextControlUtil.ConvertTextToRtf(null));
            // A plain newline becomes a paragraph break in the RTF.
            Assert.Equal(new[] { "Line one", "Line two" }, Lines(cyviRix.Framework.RTF.RTF.Rtf2Text(TXTextControlUtil.ConvertTextToRtf("Line one\nLine two"))));

            using (var textControl = new PrmServerTextControl())
            {
                // Create is called on the server text control before its Text is set.
                textControl.Create();
                textControl.Text = "See [link] for details";
                // Characters 4 to 9 are the bracketed word, so the selection covers it exactly.
                textControl.Select(4, 6);
                // The hyperlink's display text replaces the selection, and the control then holds
                // one link with the given target.
                new FrameworkBO.FormattingTemplates.TXTextControlServices.TXTextControlFormattingService().InsertHyperLink(textControl, "the portal", "https://portal.example/visit");
                Assert.Equal("See the portal for details", textControl.Text);
                Assert.Equal("https://portal.example/visit", Assert.Single(textControl.HypertextLinks).Target);
            }
        }

        [Fact]
        public void AnAttachmentImageBecomesAFaxPageUnderThePatientsCaption()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.ReportCaption = "Lovelace, Ada";
                Attachment attachment = new AttachmentFactory(oc).CreateObject();
                RawAttachment raw = new RawAttachmentFactory(oc).CreateObject();
                raw.Attachment = attachment;
                // A 300 by 400 image in solid steel blue.
                raw.AttachmentContent = Png(300, 400);
                oc.SaveChanges();

                // The fax helper takes the connection, the patient uid, the signer name and the
                // attachment, and yields a single page.
                var fax = new FrameworkBO.Util.AttachmentHelper.FaxAttachment_TIFPage(server.RuntimeContext.DBConnection, patient.PatientUid, "Dr Jones", attachment);

                using (var page = (Bitmap)Assert.Single(fax.FaxImage))
                {
                    // The page is 715 by 925, and a dark pixel in the first 100 columns of row 7
                    // shows the caption at the top.
                    Assert.Equal(new Size(715, 925), page.Size);
                    bool captioned = false;
                    for (int x = 0; x < 100; x++)
                    {
                        captioned |= page.GetPixel(x, 7).GetBrightness() < 0.5f;
                    }
                    Assert.True(captioned);
                    // The pixel at 100, 400 has the image color, so the image is drawn there. At
                    // 700, 400 the page is still white, so the image does not reach the right
                    // edge.
                    Color drawn = page.GetPixel(100, 400);
                    Assert.Equal(Color.SteelBlue.ToArgb(), drawn.ToArgb());
                    Assert.Equal(Color.White.ToArgb(), page.GetPixel(700, 400).ToArgb());
                }
            }
        }

        [Fact]
        public void AnInkedAttachmentBecomesOneFaxPageWithItsInkAndTheGroupsNotes()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.ReportCaption = "Lovelace, Ada";
                // The group's notes are expected on the fax page, so the attachment is tied to the
                // group by its uid.
                AttachmentGroup group = new AttachmentGroupFactory(oc).CreateObject();
                group.Notes = "Reviewed with the patient";
                Attachment attachment = new AttachmentFactory(oc).CreateObject();
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;
                // The raw row shares the attachment's uid and holds a white image plus an ink
                // stroke, so dark pixels in the image area do not come from the image itself.
                RawAttachment raw = new RawAttachmentFactory(oc).CreateObject(attachment.AttachmentUid);
                raw.AttachmentContent = Png(400, 200, Color.White);
                raw.InkImage = Encoding.ASCII.GetBytes("ink:0,2500 10000,2500");
                oc.SaveChanges();

                var fax = new FrameworkBO.Util.AttachmentHelper.FaxAttachment_Ink(server.RuntimeContext.DBConnection, attachment.AttachmentUid, patient.PatientUid, "Dr Jones");

                var page = (Bitmap)fax.FaxImage;
                Assert.Equal(new Size(715, 925), page.Size);
                // Reports whether any pixel in the half-open rectangle from x0 to x1 and y0 to y1
                // has a brightness below one half.
                Func<int, int, int, int, bool> dark = (x0, x1, y0, y1) =>
                {
                    for (int x = x0; x < x1; x++)
                        for (int y = y0; y < y1; y++)
                            if (page.GetPixel(x, y).GetBrightness() < 0.5f) return true;
                    return false;
                };
                // Dark pixels are expected in three places: the caption band at the top left, a
                // two-pixel-wide column through the image area, and a band near the bottom for the
                // group notes.
                Assert.True(dark(0, 100, 0, 14));
                Assert.True(dark(300, 302, 21, 400));
                Assert.True(dark(0, 150, 804, 830));
            }
        }

        [Fact]
        public void InkIsDrawnOntoTheAttachmentImageAndThumbnailsFitTheMobileSize()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Attachment attachment = new AttachmentFactory(oc).CreateObject();
                RawAttachment raw = new RawAttachmentFactory(oc).CreateObject();
                raw.Attachment = attachment;
                raw.AttachmentContent = Png(200, 100, Color.White);
                raw.InkImage = Encoding.ASCII.GetBytes("ink:0,1000 5000,1000");

                // Combine draws the ink over the attachment image at the given resolution and
                // keeps the image size of 200 by 100.
                using (var combined = (Bitmap)new FrameworkBO.Util.AttachmentHelper.CombineImageAndInk().Combine(attachment, 96f))
                {
                    Assert.Equal(new Size(200, 100), combined.Size);
                    bool inked = false;
                    // Column 100 must have a dark pixel somewhere in rows 34 to 42, where the
                    // stroke lands, and must stay light at row 80, away from the stroke.
                    for (int y = 34; y <= 42; y++)
                    {
                        inked |= combined.GetPixel(100, y).GetBrightness() < 0.5f;
                    }
                    Assert.True(inked);
                    Assert.True(combined.GetPixel(100, 80).GetBrightness() > 0.9f);
                }
                // A 300 by 600 image fits into 96 by 96 as 48 by 96, the longer side scaled to 96
                // with the ratio kept, just as the 400 by 200 image gave 96 by 48.
                using (System.Drawing.Image thumbnail = MobileAccess.CreateThumbnail(Png(300, 600, Color.White)))
                {
                    Assert.Equal(new Size(48, 96), thumbnail.Size);
                }
            }
        }

        [Fact]
        public void PrintParametersFillOnlyTheRequestedHeaderOrFooter()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.ReportCaption = "Lovelace, Ada";
                Attachment attachment = new AttachmentFactory(oc).CreateObject();

                // HeaderRequired fills Header with the patient's caption and leaves PrintedBy
                // empty. FooterRequired does the reverse, putting the given name in PrintedBy and
                // leaving Header empty.
                attachment.PrintingOptions = AttachmentPrintOptions.HeaderRequired;
                var headerOnly = AttachmentPrintParameters.Create(attachment, patient, "Dr Jones");
                Assert.Equal("Lovelace, Ada", headerOnly["Header"]);
                Assert.Equal("", headerOnly["PrintedBy"]);

                attachment.PrintingOptions = AttachmentPrintOptions.FooterRequired;
                var footerOnly = AttachmentPrintParameters.Create(attachment, patient, "Dr Jones");
                Assert.Equal("", footerOnly["Header"]);
                Assert.Equal("Dr Jones", footerOnly["PrintedBy"]);
            }
        }

        [Fact]
        public void PrintHeaderNamesTheResponsiblePartyWhenTheGroupsPersonIsNoPatient()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                // No patient is passed, so the header comes from the group's link. Its person is
                // not a patient, so the responsible party's caption is used.
                AttachmentGroup group = new AttachmentGroupFactory(oc).CreateObject();
                RelAttachmentGroup rel = new RelAttachmentGroupFactory(oc).CreateObject();
                rel.AttachmentGroupUid = group.AttachmentGroupUid;
                rel.Person = new PersonFactory(oc).CreateObject();
                AccountResponsibleParty party = new AccountResponsiblePartyFactory(oc).CreateObject();
                party.ReportCaption = "Babbage, Charles";
                rel.AccountResponsibleParty = party;
                Attachment attachment = new AttachmentFactory(oc).CreateObject();
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;
                attachment.PrintingOptions = AttachmentPrintOptions.HeaderRequired;

                Assert.Equal("Babbage, Charles", AttachmentPrintParameters.Create(attachment, null, "Dr Jones")["Header"]);
            }
        }

        [Fact]
        public void RemovingAnEmptyPageKeepsTheTextOfThePagesAfterIt()
        {
            using (var textControl = new PrmServerTextControl())
            {
                textControl.Create();
                // One 10 pt line fits on a page.
                textControl.PageSize = new PageSize(12240, 1440 * 2 + 300);
                // Each line lands on its own page, and the second page holds only a space.
                textControl.Text = "Knee pain\n \nimproving\nwith therapy";

                new AttachmentOutputFormatting(null, textControl, false, false).RemoveEmptyPages();

                // The line break before the blank line is gone, leaving its space on the first
                // line, and the later lines are kept unchanged.
                Assert.Equal("Knee pain \nimproving\nwith therapy", textControl.Text);
            }
        }

        [Fact]
        public void ProcedureNoteLeavesOutAnExcludedChildWithoutAStrayConjunctor()
        {
            string dpn = "<Dpn><current>"
                + "<Node Level=\"1\" Name=\"Knee injection\"><Node Level=\"2\" Name=\"Medication\" SelectionDisplayValue=\"Kenalog\"/>"
                + "<Node Level=\"2\" Name=\"Lot\" SelectionDisplayValue=\"A12\" ExcludeFromReport=\"true\"/></Node>"
                + "</current></Dpn>";

            // The excluded Lot child is dropped, and the note ends right after the medication with
            // nothing left over for the missing child.
            Assert.Equal("Knee injection: Medication: Kenalog<newline/>", DpnTextFormatter.GetDynamicProcedureNote(dpn, false, false, true));
        }

        [Fact]
        public void MobileJpegBytesAreTheSavedImageWithoutPadding()
        {
            using (var bitmap = new Bitmap(1200, 900))
            {
                // Every seventh column and fifth row gets a varying color, so the image is not
                // uniform.
                for (int x = 0; x < bitmap.Width; x += 7)
                    for (int y = 0; y < bitmap.Height; y += 5)
                        bitmap.SetPixel(x, y, Color.FromArgb(x % 256, y % 256, (x * y) % 256));
                // ImageToJpgBytes must give exactly the bytes that Bitmap.Save writes in JPEG
                // format to a memory stream, with nothing extra at the end.
                byte[] jpeg = MobileAccess.ImageToJpgBytes(bitmap, false);

                byte[] saved;
                using (var ms = new MemoryStream())
                {
                    bitmap.Save(ms, ImageFormat.Jpeg);
                    saved = ms.ToArray();
                }
                Assert.Equal(saved, jpeg);
            }
        }

        // Letters whose patient, appointment, provider or responsible party has no standard data still come out, without those sections.
        [Fact]
        public void LettersComeOutWithoutTheSectionsThatHaveNoStandardData()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Patient patient = new PatientFactory(oc).CreateObject();
                // The appointment points at a patient that has no standard data, and the provider
                // and responsible party letters use fresh uids that match no rows.
                Appointment appointment = new AppointmentFactory(oc).CreateObject();
                appointment.PatientUid = patient.PatientUid;
                oc.SaveChanges();

                // Start returns the letter data as an XML string, which is parsed here to check
                // the root name and its children.
                var appointmentLetter = System.Xml.Linq.XDocument.Parse((string)server.Container.GetInstance<cyviRix.FrameworkBO.Util.EnglishTextFormatter>().Start(server.RuntimeContext.DBConnection,
                    cyviRix.FrameworkBO.Util.EnglishTextFormatter.Style.Appointment, appointment.AppointmentUid, Guid.NewGuid()));
                var providerLetter = System.Xml.Linq.XDocument.Parse((string)server.Container.GetInstance<cyviRix.FrameworkBO.Util.EnglishTextFormatter>().Start(server.RuntimeContext.DBConnection,
                    cyviRix.FrameworkBO.Util.EnglishTextFormatter.Style.Provider, Guid.NewGuid(), Guid.NewGuid()));
                var collectionsLetter = System.Xml.Linq.XDocument.Parse((string)server.Container.GetInstance<cyviRix.FrameworkBO.Util.EnglishTextFormatter>().Start(server.RuntimeContext.DBConnection,
                    cyviRix.FrameworkBO.Util.EnglishTextFormatter.Style.AccountResponsible, Guid.NewGuid(), Guid.NewGuid()));

                // Each letter keeps its own root name but holds only DateLetterCreated.
                Assert.Equal(new[] { "DateLetterCreated" }, System.Linq.Enumerable.Select(appointmentLetter.Root.Elements(), e => e.Name.LocalName));
                Assert.Equal("VisitData", appointmentLetter.Root.Name.LocalName);
                Assert.Equal(new[] { "DateLetterCreated" }, System.Linq.Enumerable.Select(providerLetter.Root.Elements(), e => e.Name.LocalName));
                Assert.Equal("ProviderData", providerLetter.Root.Name.LocalName);
                Assert.Equal(new[] { "DateLetterCreated" }, System.Linq.Enumerable.Select(collectionsLetter.Root.Elements(), e => e.Name.LocalName));
                Assert.Equal("AccountResponsibleData", collectionsLetter.Root.Name.LocalName);
            }
        }

        /// <summary>
        /// Splits on newline, trims each line, which also drops a trailing carriage return, and
        /// removes blank lines, so the comparisons depend neither on line endings nor on empty
        /// paragraphs.
        /// </summary>
        static string[] Lines(string text)
        {
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(text.Split('\n'), l => l.Trim()), l => l.Length > 0));
        }

        /// <summary>
        /// Creates an observation item of the given control type and a value tied to it. The second
        /// value is null for single-value vitals such as weight, and nothing is saved.
        /// </summary>
        static ObservationValue Vital(ObjectContext oc, Guid controlType, decimal value1, decimal? value2)
        {
            ListObservationItem item = new ListObservationItemFactory(oc).CreateObject();
            item.ControlTypeUid = controlType;
            ObservationValue value = new ObservationValueFactory(oc).CreateObject();
            value.ObservationItemUid = item.ObservationItemUid;
            value.MetricValue1Null = value1;
            value.MetricValue2Null = value2;
            return value;
        }

        /// <summary>
        /// Draws a solid image, steel blue unless a color is given, and returns its PNG bytes. The
        /// Graphics object is disposed before Save, so the fill is already in the bitmap.
        /// </summary>
        static byte[] Png(int width, int height, Color? color = null)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(color ?? Color.SteelBlue);
                }
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}

/*
 * Formats a PDF attachment: the bytes are loaded once into a Foxit PDFDoc, and each header or
 * footer request sends that document through iTextSharp, which writes the text on every page; its
 * output is loaded back as the new PDFDoc. SaveForPrint then serializes whatever document is
 * current. The text control members return nothing for PDFs, and Dispose releases the current
 * document.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput;
using foxit.pdf;
using FrameworkBO.FormattingTemplates;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FrameworkBO.Util.AttachmentOutput
{
    /// <summary>
    /// The disclosure header and footer formatter for PDF attachments: the same texts as AttachmentOutputFormatting
    /// (header line; "Printed on date by name    Page n of m"), stamped centred on every page.
    /// </summary>
    public class AttachmentOutputFormatting_PDF : IAttachmentOutputFormatter
    {
        private readonly NameValueCollection headerAndFooterData;
        private readonly IPdfUtil pdfUtil;
        /// <summary>
        /// Not readonly: Stamp replaces it with a freshly loaded document after every stamping
        /// pass.
        /// </summary>
        private PDFDoc doc;

        public AttachmentOutputFormatting_PDF(NameValueCollection headerAndFooterData, IPdfUtil pdfUtil, byte[] attachmentContent)
        {
            this.headerAndFooterData = headerAndFooterData;
            this.pdfUtil = pdfUtil;
            // Loaded at construction; every later call works on this doc field.
            doc = pdfUtil.Load(attachmentContent);
        }

        public void AddDisclosureHeaderAndFooter()
        {
            // Without data there is nothing to stamp and the document stays as loaded.
            if (headerAndFooterData == null)
            {
                return;
            }
            string printedBy = headerAndFooterData["PrintedBy"];
            // The footer is built per page: for page 2 of 5 it is the GetFooterPrefix text, four
            // spaces, then "Page 2 of 5"; the header text is the same on every page.
            Stamp(headerAndFooterData["Header"], (page, pages) => AttachmentOutputFormatting.GetFooterPrefix(printedBy) + "    Page " + page + " of " + pages);
        }

        public void AddDisclosureHeaderOnly()
        {
            if (headerAndFooterData == null)
            {
                return;
            }
            // Header text and page numbers share one top line here: no footer is passed, and the
            // paged header takes precedence over the plain one, e.g. prefix + " Page 1 of 3" with
            // a single space.
            string prefix = AttachmentOutputFormatting.GetHeaderOnlyPrefix(headerAndFooterData["Header"], headerAndFooterData["PrintedBy"]);
            Stamp(null, null, (page, pages) => prefix + " Page " + page + " of " + pages);
        }

        private void Stamp(string header, Func<int, int, string> footer, Func<int, int, string> pagedHeader = null)
        {
            // The current doc is saved to bytes and reopened with iTextSharp, because PdfStamper
            // does the writing.
            var reader = new PdfReader(pdfUtil.SaveToBytes(doc, PDFDoc.SaveFlags.e_SaveFlagNormal));
            using (var ms = new MemoryStream())
            {
                var stamper = new PdfStamper(reader, ms);
                // One Helvetica font with CP1252 encoding, not embedded, is shared by all pages.
                var font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
                // iTextSharp numbers pages from 1, so the loop runs from 1 to NumberOfPages
                // inclusive.
                int pages = reader.NumberOfPages;
                for (int page = 1; page <= pages; page++)
                {
                    // The rotated size is used so the centre and top are those of the page as
                    // displayed.
                    Rectangle size = reader.GetPageSizeWithRotation(page);
                    PdfContentByte over = stamper.GetOverContent(page);
                    over.BeginText();
                    over.SetFontAndSize(font, 9);
                    string top = pagedHeader != null ? pagedHeader(page, pages) : header;
                    if (!string.IsNullOrEmpty(top))
                    {
                        // Centred horizontally with its baseline 20 points below the top edge; the
                        // footer baseline sits 15 points above the bottom.
                        over.ShowTextAligned(Element.ALIGN_CENTER, top, size.Width / 2, size.Height - 20, 0);
                    }
                    if (footer != null)
                    {
                        over.ShowTextAligned(Element.ALIGN_CENTER, footer(page, pages), size.Width / 2, 15, 0);
                    }
                    over.EndText();
                }
                // Closing the stamper writes the finished PDF into ms, so it must come before
                // ms.ToArray; the old doc is disposed just before being replaced.
                stamper.Close();
                doc.Dispose();
                doc = pdfUtil.Load(ms.ToArray());
            }
        }

        /// <summary>
        /// Pages of a PDF are kept as they are; empty pages are removed only from text documents.
        /// </summary>
        public void RemoveEmptyPages()
        {
        }

        /// <summary>
        /// A PDF carries no interactive template fields to clear.
        /// </summary>
        public void ClearInteractiveFields()
        {
        }

        /// <summary>
        /// Always false with null: a PDF formatter has no text control.
        /// </summary>
        public bool TryGetControl(out ITextControl control)
        {
            control = null;
            return false;
        }

        public bool TryGetControl<T>(out T control) where T : class, ITextControl
        {
            control = null;
            return false;
        }

        /// <summary>
        /// Hands out the live document, not a copy; it stays owned by this formatter, and a later
        /// Stamp disposes it and replaces it.
        /// </summary>
        public bool TryGetDoc(out PDFDoc doc)
        {
            doc = this.doc;
            return true;
        }

        public byte[] SaveForPrint()
        {
            // Saved with e_SaveFlagNoOriginal, whereas Stamp saves with e_SaveFlagNormal before
            // handing the bytes to iTextSharp.
            return pdfUtil.SaveToBytes(doc, PDFDoc.SaveFlags.e_SaveFlagNoOriginal);
        }

        public void Dispose()
        {
            // The null check lets Dispose run even when no document is held.
            doc?.Dispose();
        }
    }
}

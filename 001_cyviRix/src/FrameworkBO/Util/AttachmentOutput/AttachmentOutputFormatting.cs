/*
 * Edits a text control document for printing. It adds a disclosure header and a "Printed on … by
 * …" footer with page numbers to each section, trims one-character pages and blanks
 * signature-style fields. The footer is built in two passes: AddDisclosureFooter writes its text
 * with the P_N_P_H placeholder, and SetPaging later replaces that placeholder with a current-page
 * field and a total-pages field, so every section's footer exists before numbering is inserted.
 * Header and footer text come from the NameValueCollection keys "Header" and "PrintedBy", and
 * sections that already carry this text are left alone. The text control is shared with the caller
 * and is disposed here only when the constructor was told to.
 */
using FrameworkBO.FormattingTemplates;
using FrameworkBO.FormattingTemplates.TXTextControlServices;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TXTextControl;

namespace FrameworkBO.Util.AttachmentOutput
{
    public class AttachmentOutputFormatting : IAttachmentOutputFormatter, IDisposable
    {
        /// <summary>
        /// ClearInteractiveFields empties text fields whose entire text equals one of these tokens;
        /// partial matches are kept.
        /// </summary>
        private static readonly List<string> interactiveFieldList = new List<string>()
        {
            "[{[Signature]}]",
            "[{[EnterDateSigned]}]",
            "[{[DateSigned]}]"
        };

        protected static readonly ILog Log = Logging.MyLogger;
        private readonly NameValueCollection headerAndFooterData;
        /// <summary>
        /// Controls where the line break goes in new headers and footers. For binary input, a new
        /// header starts with a line break and a new footer ends with one.
        /// </summary>
        private readonly bool _binaryStreamType;
        private readonly bool _disposeTextControl;

        /// <summary>
        /// AddDisclosureFooter writes this marker into footers, and SetPaging locates it again.
        /// SetPaging splits at the first occurrence, so the marker must not appear in ordinary
        /// footer text.
        /// </summary>
        private static string PAGE_NUMBERING_PLACE_HOLDER = "P_N_P_H";

        public ITextControl TextControl { get; }

        public AttachmentOutputFormatting(NameValueCollection headerAndFooterData, ITextControl textControl, bool binaryStreamType, bool disposeTextControl)
        {
            // A PDF-loaded control only produces a log entry; construction still continues.
            if (textControl.LoadedStreamType == BinaryStreamType.AdobePDF)
            {
                Log.Error("Invalid use of AttachmentOutputFormatting. PDFs should be formatted with AttachmentOutputFormatting_PDF");
            }

            this.headerAndFooterData = headerAndFooterData;
            this.TextControl = textControl;
            _binaryStreamType = binaryStreamType;
            _disposeTextControl = disposeTextControl;
        }

        public void AddDisclosureHeaderAndFooter()
        {
            // Without data nothing is added, and sections keep whatever headers and footers they
            // had.
            if (this.headerAndFooterData == null)
            {
                return;
            }

            int pageCount = this.TextControl.Pages;
            var printedBy = this.headerAndFooterData["PrintedBy"];
            var header = this.headerAndFooterData["Header"];
            foreach (TXTextControl.Section section in this.TextControl.Sections)
            {
                this.AddDisclosureHeader(this.TextControl, section, header, _binaryStreamType);
                this.AddDisclosureFooter(section, printedBy, TXTextControl.HorizontalAlignment.Center, _binaryStreamType);
            }

            // Paging runs in a second loop, after every section has its footer text. It only
            // rewrites footers that still contain the placeholder.
            foreach (TXTextControl.Section section in this.TextControl.Sections)
            {
                SetPaging(section, TXTextControl.HorizontalAlignment.Center, pageCount);
            }
        }

        /// <summary>
        /// Adds a centered header with the print details and page numbering to each section that does not have it yet.
        /// </summary>
        public void AddDisclosureHeaderOnly()
        {
            if (this.headerAndFooterData == null)
            {
                return;
            }

            var printedBy = this.headerAndFooterData["PrintedBy"];
            var header = this.headerAndFooterData["Header"];

            foreach (TXTextControl.Section section in this.TextControl.Sections)
            {
                // The prefix uses today's short date in the current culture, so calls made on
                // different days produce different text.
                var prefixText = GetHeaderOnlyPrefix(header, printedBy);

                // find header that will have the page numbers
                var didFindMatchingHeader = false;
                var headerFooter = section.HeadersAndFooters.GetItem(HeaderFooterType.Header);
                if (headerFooter != null)
                {
                    // Records that the section already had a header. This decides the trailing
                    // character written at the end.
                    didFindMatchingHeader = true;
                    var headerText = headerFooter.Selection.Text;
                    if (headerText != null && headerText.Contains(header) && headerText.Contains(printedBy))
                    {
                        // skip stuff that already has printedBy and header added
                        continue;
                    }
                }

                // Add page numbers
                section.HeadersAndFooters.Add(HeaderFooterType.Header);
                // The header is read again after Add, so the following edits go to the header now
                // attached to the section.
                headerFooter = section.HeadersAndFooters.GetItem(HeaderFooterType.Header);

                // A selection at (0, 0) inserts the prefix at the very start of the header,
                // centered.
                headerFooter.Selection = new TXTextControl.Selection(0, 0)
                {
                    ParagraphFormat = { Alignment = HorizontalAlignment.Center },
                    Text = prefixText
                };

                // Starting the selection at the current text length appends " Page " after
                // whatever the header already holds.
                headerFooter.Selection = new TXTextControl.Selection(headerFooter.Selection.Text.Length, 1)
                {
                    ParagraphFormat = { Alignment = HorizontalAlignment.Center },
                    Text = " Page "
                };

                headerFooter.PageNumberFields.Add(new PageNumberField(1, NumberFormat.ArabicNumbers));

                // The total is written as plain text taken from TextControl.Pages at this moment,
                // not as a field. Example: header "Copy", printedBy "admin", three pages, no
                // earlier header and binary input give "Copy on <short date> by admin Page 1 of
                // 3", followed by a line break.
                if (didFindMatchingHeader || !_binaryStreamType) // add page number of # NOT # + '\n'
                {
                    headerFooter.Selection.Text = " of " + this.TextControl.Pages + " ";
                }
                else
                {
                    headerFooter.Selection.Text = " of " + this.TextControl.Pages + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// Currently this method removes any empty page found at the bottom of the Document.  
        /// The page is filled up with a blank empty line but does not have include "new page" or "pageSet" 
        /// which results in that page being sent to the print dialogue box.
        /// </summary>
        public void RemoveEmptyPages()
        {
            if (!this.TextControl.IsServerTextControl)
            {
                this.TextControl.ViewMode = ViewMode.PageView; // so that GetPages is correct
            }
            // The page count is taken once, so the loop runs at most that many times even though
            // deletions shrink the document.
            var pageSaved = this.TextControl.GetPages().Count;

            // The enumerator is moved onto the first page before the loop reads Current.
            var pageEnumerator = this.TextControl.GetPages().GetEnumerator();
            pageEnumerator.MoveNext();
            var pageIndex = 0;

            for (int i = 0; i < pageSaved; i++)
            {
                var page = (Page)pageEnumerator.Current;
                // A page holding a single character is treated as empty; the character before its
                // start is deleted and the pages are read again at the same position.
                if (page.Length == 1)
                {
                    this.TextControl.Select(page.Start - 1, 1);
                    this.TextControl.Selection.Text = "";
                    pageEnumerator = this.TextControl.GetPages().GetEnumerator();
                    // Example with pages of lengths 500 and 1. At i = 0 the first page is kept and
                    // pageIndex becomes 1. At i = 1 the one-character page is found, the character
                    // before it is deleted, and this loop advances twice. With only one page left,
                    // the second MoveNext fails and the method returns.
                    for (int j = 0; j <= pageIndex; j++)
                    {
                        if (!pageEnumerator.MoveNext())
                        {
                            // Fewer than pageIndex + 1 pages remain, so there is nothing further
                            // to check.
                            return;
                        }
                    }
                }
                else
                {
                    pageEnumerator.MoveNext();
                    pageIndex++;
                }
            }
        }

        public void ClearInteractiveFields()
        {
            // ToList gathers the matches before any Text is changed, so emptying a field cannot
            // disturb the query over TextFields.
            var textFields = this.TextControl.TextFields.OfType<TextField>()
                .Where(s => interactiveFieldList.Contains(s.Text))
                .ToList();

            textFields.ForEach(textField =>
            {
                textField.Text = string.Empty;
            });
        }

        private void AddDisclosureFooter(TXTextControl.Section section, string printedBy, TXTextControl.HorizontalAlignment alignment, bool binaryStreamType)
        {
            // True when the section already had a footer. In that case no line break is added
            // after the page text.
            bool didFindMatchingHeader = false;
            var headerFooter = section.HeadersAndFooters.GetItem(TXTextControl.HeaderFooterType.Footer);
            if (headerFooter != null)
            {
                didFindMatchingHeader = true;
                var footerText = headerFooter.Selection.Text;
                // A footer counts as done only when it contains both "Printed on" and this
                // printedBy value. Any other existing footer gets the disclosure text appended.
                if (footerText != null && footerText.Contains("Printed on") && footerText.Contains(printedBy))
                {
                    // skip stuff that already has printed on the footer
                    return;
                }
            }

            section.HeadersAndFooters.Add(HeaderFooterType.Footer);
            headerFooter = section.HeadersAndFooters.GetItem(HeaderFooterType.Footer);

            // The selection starts at the current text length, so the prefix is appended after any
            // existing footer content.
            headerFooter.Selection = new TXTextControl.Selection(headerFooter.Selection.Text.Length, 1)
            {
                ParagraphFormat = { Alignment = alignment },
                Text = GetFooterPrefix(printedBy)
            };
            // Example: printedBy "admin", no existing footer and binary input give "Printed on
            // <short date> by admin    Page P_N_P_H" plus a line break. SetPaging later swaps the
            // placeholder for page numbers.
            headerFooter.Selection = new TXTextControl.Selection(headerFooter.Selection.Text.Length, 1)
            {
                ParagraphFormat = { Alignment = alignment },
                Text = "    Page " + PAGE_NUMBERING_PLACE_HOLDER + ((didFindMatchingHeader || !binaryStreamType) ? "" : Environment.NewLine)
            };
        }

        /// <summary>
        /// The date comes from DateTime.Now in the current culture's short format. The method is
        /// public and static, so other code can build the same header text.
        /// </summary>
        public static string GetHeaderOnlyPrefix(string header, string printedBy)
        {
            return header + " on " + DateTime.Now.ToShortDateString() + " by " + printedBy;
        }

        /// <summary>
        /// Uses the same date rule as the header prefix. The skip check in AddDisclosureFooter
        /// relies on this "Printed on" wording.
        /// </summary>
        public static string GetFooterPrefix(string printedBy)
        {
            return "Printed on " + DateTime.Now.ToShortDateString() + " by " + printedBy;
        }

        private void SetPaging(TXTextControl.Section section, TXTextControl.HorizontalAlignment alignment, int pages)
        {
            var headerFooter = section.HeadersAndFooters.GetItem(TXTextControl.HeaderFooterType.Footer);
            // The null-conditional reads let a section without a footer fall through unchanged.
            var text = headerFooter?.Selection?.Text;

            if (text?.Contains(PAGE_NUMBERING_PLACE_HOLDER) == true)
            {
                // The footer is removed and added again, so it starts empty before the rebuilt
                // text and fields are inserted.
                section.HeadersAndFooters.Remove(TXTextControl.HeaderFooterType.Footer);
                section.HeadersAndFooters.Add(TXTextControl.HeaderFooterType.Footer);
                headerFooter = section.HeadersAndFooters.GetItem(TXTextControl.HeaderFooterType.Footer);

                // This literal is stripped from the saved text before the placeholder is located.
                text = text.Replace("-  of  -\r\n", "");

                var startIndex = text.IndexOf(PAGE_NUMBERING_PLACE_HOLDER);
                var rhsStartIndex = startIndex + PAGE_NUMBERING_PLACE_HOLDER.Length;
                // rhs holds whatever follows the placeholder, such as the line break
                // AddDisclosureFooter may add. The length check avoids calling Substring when
                // nothing follows.
                var rhs = rhsStartIndex == text.Length ? "" : text.Substring(rhsStartIndex);

                // Example: "Printed on <short date> by admin    Page P_N_P_H\r\n" splits into the
                // left part up to "Page " and an rhs of "\r\n". The footer then becomes the left
                // part, the current page number, " of ", the total page count and the line break.
                headerFooter.Selection = new TXTextControl.Selection(0, text.Length)
                {
                    ParagraphFormat = { Alignment = alignment },
                    Text = text.Substring(0, startIndex)
                };

                headerFooter.PageNumberFields.Add(new PageNumberField(1, NumberFormat.ArabicNumbers));
                headerFooter.Selection.Text = " of ";
                // This field shows the total number of pages rather than the current one, so the
                // total is drawn from the document rather than fixed text.
                var pageCounter = new PageNumberField() { Editable = false, DoubledInputPosition = true, ShowNumberOfPages = true };
                headerFooter.PageNumberFields.Add(pageCounter);
                // A zero-length selection at the end of the current one places rhs after the
                // total-pages field.
                headerFooter.Selection = new TXTextControl.Selection(headerFooter.Selection.Start + headerFooter.Selection.Length, 0);
                headerFooter.Selection.Text = rhs;
            }
        }

        private void AddDisclosureHeader(ITextControl textControl, TXTextControl.Section section, string header, bool binaryStreamType)
        {
            var headerFooter = section.HeadersAndFooters.GetItem(TXTextControl.HeaderFooterType.Header);
            if (headerFooter != null) // headerFooter already exists, do not overwrite
            {
                var headerText = headerFooter.Selection.Text;
                // An existing header is left alone only when it already contains the header value;
                // printedBy is not checked here.
                if (headerText != null && headerText.Contains(header))
                {
                    // skip stuff that already has header
                    return;
                }
                
                // Save the selection's contents (which may be anything).
                string savedHeader;
                headerFooter.Selection.Save(out savedHeader, TXTextControl.StringStreamType.RichTextFormat);
                // To ensure RTF prepend conversion does not cause document degradation, rebuild the header/footer at the document end.
                section.HeadersAndFooters.Remove(TXTextControl.HeaderFooterType.Header);
                section.HeadersAndFooters.Add(TXTextControl.HeaderFooterType.Header);
                headerFooter = section.HeadersAndFooters.GetItem(TXTextControl.HeaderFooterType.Header);
                // Build the header, inserting content at the start of the text control.
                textControl.InputPosition = new TXTextControl.InputPosition(headerFooter.Selection.Start);
                headerFooter.Selection.Text = header + Environment.NewLine;
                // Re-append all that was pre-existing header data and save the header/footer definition.
                headerFooter.Selection = new TXTextControl.Selection(headerFooter.Selection.Text.Length, 1);
                headerFooter.Selection.Load(savedHeader, TXTextControl.StringStreamType.RichTextFormat);

                return;
            }

            section.HeadersAndFooters.Add(TXTextControl.HeaderFooterType.Header);
            headerFooter = section.HeadersAndFooters.GetItem(TXTextControl.HeaderFooterType.Header);

            headerFooter.Selection = new TXTextControl.Selection(0, 0)
            {
                ParagraphFormat = { Alignment = HorizontalAlignment.Center }
            };

            // For binary input the header text goes on the second line, after a line break;
            // otherwise the line break follows the text.
            if (binaryStreamType)
            {
                headerFooter.Selection.Text = Environment.NewLine + header;

            }
            else
            {
                headerFooter.Selection.Text = header + Environment.NewLine;
            }
        }

        /// <summary>
        /// Always succeeds with the wrapped control, so callers take their text-control path with
        /// this formatter.
        /// </summary>
        public bool TryGetControl(out ITextControl control)
        {
            control = this.TextControl;
            return true;
        }

        /// <summary>
        /// Succeeds only when the wrapped control is of type T; otherwise control is null and the
        /// method returns false.
        /// </summary>
        public bool TryGetControl<T>(out T control) where T : class, ITextControl
        {
            control = this.TextControl as T;
            return control != null;
        }

        /// <summary>
        /// Yields no PDF document, because this formatter works on a text control only.
        /// </summary>
        public bool TryGetDoc(out foxit.pdf.PDFDoc doc)
        {
            doc = null;
            return false;
        }

        public byte[] SaveForPrint()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The control is disposed only when this instance was given ownership. Otherwise the
        /// caller still owns it after the using block ends.
        /// </summary>
        public void Dispose()
        {
            if (_disposeTextControl)
            {
                this.TextControl.Dispose();
            }
        }
    }
}

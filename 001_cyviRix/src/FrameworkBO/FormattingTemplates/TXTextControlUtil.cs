/*
 * Static helpers for TX Text Control documents. Conversions between HTML, RTF and plain text each
 * run through a short-lived ServerTextControl that is created, loaded, saved and disposed within
 * the call. Other helpers pull an ink marker out of a string, copy headers, footers and margins
 * between controls, save a document to a file named by its stream type, convert between twips and
 * pixels using the screen DPI, split a field name into content provider, name and XML parameters,
 * and add another control's pages to a document as scaled images. The class holds no state between
 * calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TXTextControl;
using TXTextControl.DataVisualization;
using TXTextControl.Barcode;

using cyviRix.Framework.Util;
using static cyviRix.Framework.Util.CommonStorageLib;
using System.Drawing;
using cyviRix.Framework.Xml;
using System.Diagnostics;

namespace FrameworkBO.FormattingTemplates
{
    public static class TXTextControlUtil
    {
        /// <summary>
        /// A null html is loaded as an empty string and still converted, unlike the two methods
        /// below, which return an empty string for null or empty input.
        /// </summary>
        public static string ConvertHtmlToRtf(string html)
        {
            string rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fnil\fcharset0 Microsoft Sans Serif;}}
\viewkind4\uc1\pard\f0\fs17
";
            using (ServerTextControl tx = new ServerTextControl())
            {
                // Create must run before the control can load or save.
                tx.Create();
                tx.Load(html ?? string.Empty, StringStreamType.HTMLFormat);
                tx.Save(out rtf, StringStreamType.RichTextFormat);
            }
            return rtf;
        }

        public static string ConvertRtfToHtml(string rtf)
        {
            var html = @"";
            if (string.IsNullOrEmpty(rtf))
                return html;

            using (ServerTextControl tx = new ServerTextControl())
            {
                tx.Create();
                tx.Load(rtf, StringStreamType.RichTextFormat);
                tx.Save(out html, StringStreamType.HTMLFormat);
            }
            return html;
        }

        /// <summary>
        /// Plain text is loaded as is and saved as RTF; null or empty input returns an empty
        /// string, not an RTF document.
        /// </summary>
        public static string ConvertTextToRtf(string text)
        {
            var rtf = @"";

            if (string.IsNullOrEmpty(text))
                return rtf;

            using (ServerTextControl tx = new ServerTextControl())
            {
                tx.Create();
                tx.Load(text, StringStreamType.PlainText);
                tx.Save(out rtf, StringStreamType.RichTextFormat);
            }
            return rtf;
        }

        /// <summary>
        /// Cuts the span from the first InkStream: marker up to, but not including, the next
        /// backslash. For "ab InkStream:xyz\v0 cd" the marker starts at 3 and the backslash sits at
        /// 16, giving "ab \v0 cd". Input comes back unchanged when the marker is missing, sits at
        /// position 0, or has no backslash after it.
        /// </summary>
        public static string RemoveInk(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            string output = input;
            var ind = input.IndexOf(@"InkStream:");
            if (ind > 0)
            {
                var ind2 = input.IndexOf(@"\", ind);
                if (ind2 > 0)
                {
                    output = output.Substring(0, ind) + output.Substring(ind2, output.Length - ind2);
                }
            }
            return output;
        }

        /// <summary>
        /// Returns the span RemoveInk would cut, followed by \v0: for "ab InkStream:xyz\v0 cd" that
        /// is "InkStream:xyz\v0". A missing marker, or one at position 0, gives an empty string,
        /// while a marker with no backslash after it returns the input unchanged.
        /// </summary>
        public static string GetInk(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            string output = input;
            var ind = input.IndexOf(@"InkStream:");
            if (ind > 0)
            {
                var ind2 = input.IndexOf(@"\", ind);
                if (ind2 > 0)
                {
                    output = input.Substring(ind, ind2 - ind) + @"\v0";
                }
            }
            else
                output = @"";

            return output;
        }

        /// <summary>
        /// For each header or footer type in src, finds or adds the same type in dst, then inserts
        /// the text of src's non-empty lines one after another from position 0, ahead of any text
        /// dst already holds. Only text is copied, not formatting.
        /// </summary>
        public static void CopyHeaderFooter(this ITextControl src, ITextControl dst)
        {
            foreach (HeaderFooter hf in src.HeadersAndFooters)
            {
                var dhf = dst.HeadersAndFooters.GetItem(hf.Type);
                if (dhf == null)
                {
                    // The new header or footer is fetched again after Add, because the earlier
                    // GetItem returned null.
                    dst.HeadersAndFooters.Add(hf.Type);
                    dhf = dst.HeadersAndFooters.GetItem(hf.Type);
                }

                int pos = 0;
                // Only non-empty lines are copied, each placed after the text already written.
                // Each selection is empty at the running position, so the line is inserted there.
                foreach (Line l in hf.Lines)
                {
                    if (!string.IsNullOrEmpty(l.Text))
                    {
                        dhf.Selection = new Selection(pos, 0);
                        dhf.Selection.Text = l.Text;
                        pos += l.Text.Length;
                    }
                }

            }
        }

        /// <summary>
        /// Saves the control in streamType and writes the bytes to fileName plus an extension
        /// chosen from the type: MSWord, for example, gives "name.doc". Types with no case here get
        /// "unk". The dot is added in the file name, so these extensions carry none, unlike those
        /// from StreamTypeToExtension.
        /// </summary>
        public static void SaveCommonStorage(this ITextControl textControl, string fileName, BinaryStreamType streamType)
        {
            byte[] dataArray;
            textControl.Save(out dataArray, streamType);

            string ext = "unk";
            switch (streamType)
            {
                case BinaryStreamType.InternalFormat:
                case BinaryStreamType.InternalUnicodeFormat:
                    ext = "tx"; break;
                case BinaryStreamType.MSWord:
                    ext = "doc"; break;
                case BinaryStreamType.AdobePDF:
                case BinaryStreamType.AdobePDFA:
                    ext = "pdf"; break;
            }

            using (var fs = CreateFile($"{fileName}.{ext}"))
            {
                fs.Write(dataArray, 0, dataArray.Length);
                fs.Close();
            }

        }    

        /// <summary>
        /// Divides by 1440 / DpiX, the twips per pixel on the desktop's Graphics: at 96 DPI that is
        /// 15, so 1500 twips gives 100 pixels. The result is truncated.
        /// </summary>
        public static int TwipsToPixel(int twips)
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                var pixelsPerTwip = (float)(1440 / g.DpiX);
                return (int)(twips / pixelsPerTwip);
            }
        }

        /// <summary>
        /// A zero resolution means the screen DPI is used, so no extra scaling applies.
        /// </summary>
        public static Size PixelToTwips(Size size)
        {
            return PixelToTwips(size, new SizeF(0, 0));
        }

        /// <summary>
        /// Multiplies by twips per screen pixel on each axis, and by screen DPI over resolution
        /// when one is given: at 96 DPI, 100 pixels become 1500 twips, or 750 twips with a
        /// resolution of 192. A zero width or height in resolution leaves that axis unscaled.
        /// </summary>
        public static Size PixelToTwips(Size size, SizeF resolution)
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                var pixelsPerTwipX = (float)(1440 / g.DpiX);
                var pixelsPerTwipY = (float)(1440 / g.DpiY);
                var scaleX = resolution.Width == 0 ? 1f : g.DpiX / resolution.Width;
                var scaleY = resolution.Height == 0 ? 1f : g.DpiY / resolution.Height;
                return new Size((int)(size.Width * pixelsPerTwipX * scaleX), (int)(size.Height * pixelsPerTwipY * scaleY));
            }
        }

        /// <summary>
        /// Splits a TextField name of the form Provider.Name&lt;...&gt; into ContentProvider, Name
        /// and Parameters, and passes ID, Text, Start and Length through to the wrapped field. For
        /// "Vitals.Weight &lt;Format Unit='kg'/&gt;" the dot is at 6 and '&lt;' at 14, giving
        /// provider "Vitals", name "Weight" and the parameter markup from '&lt;' to the first
        /// '&gt;' after it.
        /// </summary>
        [DebuggerDisplay("{ContentProvider,nq}/{Name,nq} Parameters")]
        [DebuggerTypeProxy(typeof (FieldInfoDebugView))]
        public class FieldInfo
        {
            public string ContentProvider { get; }
            public string Name { get; }            

            protected XElement eDefinition;
            public XElement Parameters { get; }
            protected TextField field;

            public  FieldInfo(TextField field)
            {
                this.field = field;
                var dotIndex = field.Name.IndexOf('.');
                var sqBIndex = field.Name.IndexOf('<');
                var sqEIndex = -1;
                if (sqBIndex >= 0)
                {
                    sqEIndex = field.Name.IndexOf('>', sqBIndex);
                }
                // Without a dot the whole name, parameter markup included, becomes Name, and
                // ContentProvider stays null.
                if (dotIndex == -1)
                {
                    Name = field.Name;
                }
                else
                {
                    ContentProvider = field.Name.Substring(0, dotIndex).Trim();
                    // Without a '<' the text after the dot is taken untrimmed.
                    Name = sqBIndex > 0 ? field.Name.Substring(dotIndex + 1, sqBIndex - dotIndex - 1).Trim() : field.Name.Substring(dotIndex + 1);
                }
                if (sqBIndex != -1)
                {
                    // Parameters run to the first '>' after '<', or to the end when none follows,
                    // so a block with child elements is cut after its first tag.
                    string paramString = sqEIndex > sqBIndex ? field.Name.Substring(sqBIndex, sqEIndex - sqBIndex + 1) : field.Name.Substring(sqBIndex);
                    Parameters = XUtil.TryParse(paramString);
                }
            }

            /// <summary>
            /// Also looks up this field's definition: among the Field elements two levels below
            /// eFieldDefinition, the first whose Name attribute equals Name, or null when none
            /// does.
            /// </summary>
            public FieldInfo(TextField field, XElement eFieldDefinition) : this(field)
            {
                var eFieldDefinitions = eFieldDefinition.Elements().Select(fd => fd);
                eDefinition = eFieldDefinitions.Elements("Field").Where(fd => fd.GetAttributeValue("Name") == Name).FirstOrDefault();
            }

            /// <summary>
            /// Null when no definition was matched.
            /// </summary>
            public string MapAQN => eDefinition?.GetAttributeValue<string>("mapaqn");

            public TextField Field => field;

            /// <summary>
            /// ID and Text read and write the wrapped field directly.
            /// </summary>
            public int ID
            {
                get => field.ID;
                set => field.ID = value;
            }

            public string Text
            {
                get => field.Text;
                set => field.Text = value;
            }

            public int Start => field.Start;
            public int Length => field.Length;

            /// <summary>
            /// Lets a FieldInfo be passed wherever a TextField is expected, handing over the
            /// wrapped field.
            /// </summary>
            public static implicit operator TextField(FieldInfo fi)
            {
                return fi.field;
            }

            /// <summary>
            /// Debugger view that shows the parsed parts and field values instead of the raw
            /// members.
            /// </summary>
            internal class FieldInfoDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                private FieldInfo fi;
                public FieldInfoDebugView(FieldInfo fi)
                {
                    this.fi = fi;
                }

                public string ContentProvider => fi.ContentProvider;
                public string Name => fi.Name;
                public XElement Parameters => fi.Parameters;
                public string Text => fi.Text;
                public int ID => fi.ID;
                public int Length => fi.Length;
                public int Start => fi.Start;
                public string MapAQN => fi.MapAQN;
            }
        }

        /// <summary>
        /// Appends each page of merge to primary as an image scaled to fit the area left by
        /// primary's margins and the given header and footer; primary's PageUnit is left set to
        /// Percentage. scaleW and scaleH are that area's share of the page in percent: margins of
        /// 10 and 10 on a width of 100 give 80. Each page takes the smaller of scaleW times its
        /// text width ratio and scaleH times its height ratio, so with ratios of 1, a scaleW of 80
        /// and a scaleH of 70 scale the image to 70.
        /// </summary>
        public static void AppendTextControlasImage(this ITextControl primary, ITextControl merge, string name, HeaderFooterCollection hfs)
        {
            primary.Append("", StringStreamType.PlainText, AppendSettings.UseDestinationStyles);
            primary.PageUnit = MeasuringUnit.Percentage;
            var scaleW = (primary.PageSize.Width - primary.PageMargins.Left - primary.PageMargins.Right) / primary.PageSize.Width * 100d;
            var scaleH = (primary.PageSize.Height - GetHeaderHeight(hfs) - GetFooterHeight(hfs) - primary.PageMargins.Top - primary.PageMargins.Bottom) / primary.PageSize.Height * 100d;
            foreach (Page pg in merge.GetPages())
            {
                var scale = Math.Min(scaleW * (pg.TextBounds.Width / primary.PageSize.Width),
                                     scaleH * (pg.Bounds.Height / primary.PageSize.Height));
                // Each page is rendered at 100 percent zoom with hidden content, and the bitmap is
                // disposed at the end of each pass.
                using (Bitmap pageBM = pg.GetImage(100, Page.PageContent.WithAllHidden))
                {
                    TXTextControl.Image pageIMG = new TXTextControl.Image(pageBM);
                    // The chained assignment gives both axes the same truncated value.
                    pageIMG.HorizontalScaling = (int)(pageIMG.VerticalScaling = (int)scale);

                    primary.Images.Add(pageIMG, primary.Text.Length - 1);
                }
            }
        }

        /// <summary>
        /// Height taken up by the header: the bottom of the text bounds of the line at index
        /// Lines.Count, plus the header's Distance. For Y 300, height 240 and Distance 200 that is
        /// 740; a null collection or a missing header gives 0.
        /// </summary>
        public static int GetHeaderHeight(HeaderFooterCollection hfs)
        {
            TXTextControl.HeaderFooter hf = hfs?.GetItem(HeaderFooterType.Header);
            var headerH = hf == null ? 0 : hf.Lines[hf.Lines.Count].TextBounds.Y + hf.Lines[hf.Lines.Count].TextBounds.Height + hf.Distance;

            return headerH;
        }

        /// <summary>
        /// Same measure for the footer, taken from its line at index Lines.Count.
        /// </summary>
        public static int GetFooterHeight(HeaderFooterCollection hfs)
        {
            TXTextControl.HeaderFooter hf = hfs?.GetItem(HeaderFooterType.Footer);
            var footerH = hf == null ? 0 : hf.Lines[hf.Lines.Count].TextBounds.Y + hf.Lines[hf.Lines.Count].TextBounds.Height + hf.Distance;
            return footerH;
        }

        /// <summary>
        /// Underline, Strike and Italic take the values 1, 2 and 3.
        /// </summary>
        public enum FontStyles { Bold = 0, Underline, Strike, Italic }

        public struct MarkupField
        {
            public int fieldID;
            public int offset;
            public int length;
        }

        /// <summary>
        /// The unit is copied first so that dst reads the margin values in the same unit src used.
        /// </summary>
        public static void CopyPageMargins(this ITextControl src, ITextControl dst)
        {
            dst.PageUnit = src.PageUnit;
            dst.PageMargins.Left = src.PageMargins.Left;
            dst.PageMargins.Right = src.PageMargins.Right;
            dst.PageMargins.Top = src.PageMargins.Top;
            dst.PageMargins.Bottom = src.PageMargins.Bottom;
        }

        /// <summary>
        /// Copies only the four margins; no unit is set on dst.
        /// </summary>
        public static void CopyPageMargins(this Section src, Section dst)
        {
            dst.Format.PageMargins.Left = src.Format.PageMargins.Left;
            dst.Format.PageMargins.Right = src.Format.PageMargins.Right;
            dst.Format.PageMargins.Top = src.Format.PageMargins.Top;
            dst.Format.PageMargins.Bottom = src.Format.PageMargins.Bottom;
        }

        /// <summary>
        /// Case-insensitive match on doc, tx and pdfa, written without a leading dot; any other
        /// value, including pdf, docx or null, returns defaultValue.
        /// </summary>
        public static BinaryStreamType ExtensionToBinaryStreamType(string extension, BinaryStreamType defaultValue = BinaryStreamType.AdobePDF)
        {
            var streamType = defaultValue;
            if (string.Compare(extension, "doc", true) == 0)
                streamType = BinaryStreamType.MSWord;
            else if (string.Compare(extension, "tx", true) == 0)
                streamType = BinaryStreamType.InternalFormat;
            else if (string.Compare(extension, "pdfa", true) == 0)
                streamType = BinaryStreamType.AdobePDFA;
            return streamType;
        }

        /// <summary>
        /// Returns the extension with a leading dot; every type other than InternalFormat and
        /// MSWord, AdobePDFA included, gives .pdf.
        /// </summary>
        public static string StreamTypeToExtension(BinaryStreamType streamType)
        {
            switch (streamType)
            {
                case BinaryStreamType.InternalFormat: return ".tx";
                case BinaryStreamType.MSWord: return ".doc";
                default: return ".pdf";
            }
        }
    }
}

// Part of the TX Text Control stand-in: reads and writes a document part in the formats the code asks for.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TXTextControl
{
    internal static class TextFormats
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        public static void Read(TextPart part, string data, StringStreamType type)
        {
            data = data ?? "";
            switch (type)
            {
                case StringStreamType.RichTextFormat: ReadRtfWithFields(part, data); break;
                case StringStreamType.HTMLFormat: part.Replace(0, 0, ReadHtml(data)); break;
                case StringStreamType.XMLFormat: ReadXml(part, XDocument.Parse(data)); break;
                default: part.Replace(0, 0, data.Replace("\r\n", "\n")); break;
            }
        }

        public static void Read(TextPart part, byte[] data, BinaryStreamType type)
        {
            switch (type)
            {
                // InternalFormat, InternalUnicodeFormat and XMLFormat are all read here as this
                // stub's own XML layout of text, fields, tables and sections. TX Text Control's
                // internal formats are its own binary layout, so data saved by the real library
                // cannot be read by this branch.
                case BinaryStreamType.InternalFormat:
                case BinaryStreamType.InternalUnicodeFormat:
                case BinaryStreamType.XMLFormat:
                    using (var ms = new MemoryStream(data)) ReadXml(part, XDocument.Load(ms));
                    break;
                // Only the text of each w:p paragraph is read from word/document.xml, joined with
                // newlines. Formatting, table structure, images, headers and footers are dropped,
                // whereas TX Text Control imports these from a DOCX.
                case BinaryStreamType.WordprocessingML:
                    using (var zip = new ZipArchive(new MemoryStream(data)))
                    using (Stream s = zip.GetEntry("word/document.xml").Open())
                        part.Replace(0, 0, string.Join("\n", XDocument.Load(s).Descendants(W + "p").Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value)))));
                    break;
                case BinaryStreamType.AdobePDF:
                case BinaryStreamType.AdobePDFA:
                    var reader = new iTextSharp.text.pdf.PdfReader(data);
                    part.Replace(0, 0, string.Join("\n", Enumerable.Range(1, reader.NumberOfPages).Select(p => PdfPageText(reader.GetPageContent(p)))));
                    break;
                // Any other binary type, MSWord included, throws NotSupportedException here,
                // whereas TX Text Control loads .doc files.
                default:
                    throw new NotSupportedException("Loading " + type + " documents is not supported by the text control stand-in.");
            }
        }

        public static string Write(TextPart part, StringStreamType type)
        {
            switch (type)
            {
                case StringStreamType.RichTextFormat: return WriteRtf(part);
                case StringStreamType.HTMLFormat: return WriteHtml(part);
                case StringStreamType.XMLFormat: return WriteXml(part).ToString();
                default: return PlainWithTables(part);
            }
        }

        public static byte[] Write(TextPart part, BinaryStreamType type, SaveSettings settings)
        {
            switch (type)
            {
                // Saving in InternalFormat or XMLFormat gives the UTF-8 bytes of the stub's XML.
                // InternalUnicodeFormat gives the same XML as UTF-16 with its byte-order mark. TX
                // Text Control writes its own binary internal format instead.
                case BinaryStreamType.InternalFormat:
                case BinaryStreamType.XMLFormat:
                    return Encoding.UTF8.GetBytes(WriteXml(part).ToString());
                case BinaryStreamType.InternalUnicodeFormat:
                    return Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(WriteXml(part).ToString())).ToArray();
                case BinaryStreamType.WordprocessingML:
                    // The DOCX holds only one unformatted paragraph per line of the plain text,
                    // with tables flattened to tab-separated rows. TX Text Control keeps fonts,
                    // tables, images, headers and footers in the DOCX it writes.
                    return WriteDocx(part);
                case BinaryStreamType.AdobePDF:
                case BinaryStreamType.AdobePDFA:
                    return WritePdf(part, settings);
                default:
                    throw new NotSupportedException("Saving " + type + " documents is not supported by the text control stand-in.");
            }
        }

        /// <summary>The text with each table written as tab-separated rows at its position.</summary>
        private static string PlainWithTables(TextPart part)
        {
            var sb = new StringBuilder();
            Walk(part, s => sb.Append(s), t => { foreach (var row in t.Cells2.GroupBy(c => c.Row)) sb.Append(string.Join("\t", row.OrderBy(c => c.Column).Select(c => c.Text))).Append('\n'); });
            return sb.ToString();
        }

        /// <summary>Calls text for the runs of text and table for each table, in document order.</summary>
        private static void Walk(TextPart part, Action<string> text, Action<Table> table)
        {
            string all = part.Text;
            int at = 0;
            foreach (Table t in part.Tables.OrderBy(t => t.TextPosition))
            {
                int pos = Math.Min(t.TextPosition, all.Length);
                text(all.Substring(at, pos - at));
                table(t);
                at = pos;
            }
            text(all.Substring(at));
        }

        private static XDocument WriteXml(TextPart part)
        {
            var root = new XElement("document", new XElement("text", part.Text),
                part.TextFields.Select(f => new XElement("field", new XAttribute("start", f.Position), new XAttribute("length", f.Length), new XAttribute("id", f.ID), new XAttribute("name", f.Name ?? ""), new XAttribute("editable", f.Editable))),
                part.Tables.Select(t => new XElement("table", new XAttribute("id", t.ID), new XAttribute("position", t.TextPosition), new XAttribute("rows", t.RowCount), new XAttribute("columns", t.Columns.Count),
                    t.Cells2.Select(c => new XElement("cell", new XAttribute("row", c.Row), new XAttribute("column", c.Column), c.Text)))));
            if (part is ServerTextControl tx)
            {
                root.Add(tx.Sections.Select(s => new XElement("section", new XAttribute("start", s.Start), new XAttribute("breakKind", s.Format.BreakKind),
                    new XAttribute("margins", string.Join(",", new[] { s.Format.PageMargins.Left, s.Format.PageMargins.Top, s.Format.PageMargins.Right, s.Format.PageMargins.Bottom }.Select(d => d.ToString(CultureInfo.InvariantCulture)))),
                    new XAttribute("size", s.Format.PageSize.Width + "," + s.Format.PageSize.Height),
                    s.HeadersAndFooters.Select(h => new XElement("headerFooter", new XAttribute("type", h.Type), WriteXml(h).Root)))));
            }
            return new XDocument(root);
        }

        private static void ReadXml(TextPart part, XDocument doc)
        {
            XElement root = doc.Root;
            part.Replace(0, 0, (string)root.Element("text") ?? "");
            foreach (XElement f in root.Elements("field"))
                part.TextFields.Items.Add(new TextField { Owner = part, Position = (int)f.Attribute("start"), Length = (int)f.Attribute("length"), ID = (int)f.Attribute("id"), Name = (string)f.Attribute("name"), Editable = (bool)f.Attribute("editable") });
            foreach (XElement t in root.Elements("table"))
            {
                var table = new Table(part, (int)t.Attribute("rows"), (int)t.Attribute("columns"), (int)t.Attribute("id")) { TextPosition = (int)t.Attribute("position") };
                foreach (XElement c in t.Elements("cell")) table.Cells.GetItem((int)c.Attribute("row"), (int)c.Attribute("column")).Text = c.Value;
                part.Tables.Items.Add(table);
            }
            if (part is ServerTextControl tx)
            {
                foreach (XElement s in root.Elements("section"))
                {
                    int start = (int)s.Attribute("start");
                    Section section = start == 0 ? tx.Sections.GetItem(1) : tx.Sections.AddAndGet((SectionBreakKind)Enum.Parse(typeof(SectionBreakKind), (string)s.Attribute("breakKind")));
                    double[] m = ((string)s.Attribute("margins")).Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    int[] size = ((string)s.Attribute("size")).Split(',').Select(int.Parse).ToArray();
                    section.Format.PageMargins = new PageMargins(m[0], m[1], m[2], m[3]);
                    section.Format.PageSize = new PageSize(size[0], size[1]);
                    foreach (XElement h in s.Elements("headerFooter"))
                    {
                        var type = (HeaderFooterType)Enum.Parse(typeof(HeaderFooterType), (string)h.Attribute("type"));
                        section.HeadersAndFooters.Add(type);
                        ReadXml(section.HeadersAndFooters.GetItem(type), new XDocument(h.Element("document")));
                    }
                }
            }
        }

        private static string RtfEscape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\par\r\n");
                else if (c == '\t') sb.Append("\\tab ");
                else if (c > 127) sb.Append("\\u").Append((int)(short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static string WriteRtf(TextPart part)
        {
            var sb = new StringBuilder("{\\rtf1\\ansi\\ansicpg1252\\deff0{\\fonttbl{\\f0 " + part.Font.Name + ";}}\\f0\\fs" + (int)(part.Font.SizeInPoints * 2) + " ");
            if (part is ServerTextControl tx)
            {
                foreach (HeaderFooter hf in tx.HeadersAndFooters.Where(h => h.Type == HeaderFooterType.Header || h.Type == HeaderFooterType.Footer))
                    sb.Append(hf.Type == HeaderFooterType.Header ? "{\\header " : "{\\footer ").Append(RtfEscape(hf.Text)).Append('}');
            }
            Walk(part, s => sb.Append(RtfEscape(s)), t =>
            {
                foreach (var row in t.Cells2.GroupBy(c => c.Row))
                {
                    sb.Append("\\trowd");
                    int x = 0;
                    foreach (TableCell c in row.OrderBy(c => c.Column)) { x += t.Columns.GetItem(c.Column)?.Width ?? 1440; sb.Append("\\cellx").Append(x); }
                    foreach (TableCell c in row.OrderBy(c => c.Column)) sb.Append("\\intbl ").Append(RtfEscape(c.Text)).Append("\\cell");
                    sb.Append("\\row\r\n");
                }
            });
            return sb.Append('}').ToString();
        }

        private const char FieldStart = '\uE000', FieldEnd = '\uE001';

        /// <summary>
        /// The text of an RTF document with its fields ({\field{\*\fldinst [MERGEFIELD ]name}{\fldrslt text}}) as text fields
        /// named by their instruction, holding their result text.
        /// </summary>
        private static void ReadRtfWithFields(TextPart part, string rtf)
        {
            if (part is ServerTextControl tx)
            {
                // The document's header and footer groups become its header and footer.
                foreach (var type in new[] { HeaderFooterType.Header, HeaderFooterType.Footer })
                {
                    string word = type == HeaderFooterType.Header ? "{\\header" : "{\\footer";
                    int groupStart = rtf.IndexOf(word, StringComparison.Ordinal);
                    if (groupStart < 0 || char.IsLetter(rtf[groupStart + word.Length])) continue;
                    int groupEnd = GroupEnd(rtf, groupStart);
                    tx.HeadersAndFooters.Add(type);
                    ReadRtfWithFields(tx.HeadersAndFooters.GetItem(type), "{\\rtf1 " + rtf.Substring(groupStart + word.Length, groupEnd - groupStart - word.Length) + "}");
                    rtf = rtf.Remove(groupStart, groupEnd - groupStart + 1);
                }
            }
            var names = new System.Collections.Generic.List<string>();
            var sb = new StringBuilder();
            int at = 0, open;
            while ((open = rtf.IndexOf("{\\field", at, StringComparison.Ordinal)) >= 0)
            {
                int close = GroupEnd(rtf, open);
                string field = rtf.Substring(open, close - open + 1);
                string instruction = InnerGroup(field, "\\fldinst"), result = InnerGroup(field, "\\fldrslt");
                string name = ReadRtf("{\\rtf1 " + instruction + "}").Trim();
                if (name.StartsWith("MERGEFIELD ", StringComparison.Ordinal)) name = name.Substring(11).Trim();
                names.Add(name);
                sb.Append(rtf, at, open - at).Append("\\u57344?").Append(result).Append("\\u57345?");
                at = close + 1;
            }
            string text = ReadRtf(sb.Append(rtf, at, rtf.Length - at).ToString());
            var fields = new System.Collections.Generic.List<TextField>();
            var plain = new StringBuilder();
            int index = 0, start = -1;
            foreach (char c in text)
            {
                if (c == FieldStart) start = plain.Length;
                else if (c == FieldEnd && start >= 0) { fields.Add(new TextField { Name = names[index++], Position = start, Length = plain.Length - start }); start = -1; }
                else plain.Append(c);
            }
            part.Replace(0, 0, plain.ToString());
            foreach (TextField f in fields) { f.Owner = part; part.TextFields.Items.Add(f); }
        }

        private static int GroupEnd(string rtf, int open)
        {
            int depth = 0;
            for (int i = open; i < rtf.Length; i++)
            {
                if (rtf[i] == '\\') { i++; continue; }
                if (rtf[i] == '{') depth++;
                else if (rtf[i] == '}' && --depth == 0) return i;
            }
            return rtf.Length - 1;
        }

        /// <summary>The content of the first group in field that starts with the control word (after an optional \*).</summary>
        private static string InnerGroup(string field, string word)
        {
            int w = field.IndexOf(word, StringComparison.Ordinal);
            if (w < 0) return "";
            int open = field.LastIndexOf('{', w);
            int close = GroupEnd(field, open);
            return field.Substring(w + word.Length, close - w - word.Length).TrimStart(' ');
        }

        /// <summary>The text of an RTF document: destinations are skipped, paragraph and tab marks and escapes kept.</summary>
        private static string ReadRtf(string rtf)
        {
            if (!rtf.TrimStart().StartsWith("{\\rtf")) return rtf;
            var sb = new StringBuilder();
            var skip = new System.Collections.Generic.Stack<bool>();
            bool skipping = false;
            int uc = 1, pendingSkip = 0;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{') { skip.Push(skipping); continue; }
                if (c == '}') { skipping = skip.Count > 0 && skip.Pop(); continue; }
                if (c == '\r' || c == '\n') continue;
                if (c != '\\') { if (pendingSkip > 0) pendingSkip--; else if (!skipping) sb.Append(c); continue; }
                if (i + 1 >= rtf.Length) break;
                char n = rtf[i + 1];
                if (n == '\\' || n == '{' || n == '}') { if (!skipping) sb.Append(n); i++; continue; }
                if (n == '*') { skipping = true; i++; continue; }
                if (n == '\'') { if (!skipping && pendingSkip == 0) sb.Append(Encoding.GetEncoding(1252).GetString(new[] { Convert.ToByte(rtf.Substring(i + 2, 2), 16) })); else if (pendingSkip > 0) pendingSkip--; i += 3; continue; }
                Match m = Regex.Match(rtf.Substring(i + 1, Math.Min(40, rtf.Length - i - 1)), @"^([a-zA-Z]+)(-?\d+)? ?");
                if (!m.Success) { i++; continue; }
                string word = m.Groups[1].Value;
                i += m.Length;
                if (skipping) continue;
                switch (word)
                {
                    case "par": case "line": case "row": sb.Append('\n'); break;
                    case "tab": case "cell": sb.Append('\t'); break;
                    case "uc": uc = int.Parse(m.Groups[2].Value); break;
                    case "u": sb.Append((char)(short)int.Parse(m.Groups[2].Value)); pendingSkip = uc; break;
                    case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict": case "header": case "footer": case "listtable": case "listoverridetable": skipping = true; break;
                }
            }
            return sb.ToString().TrimEnd('\n');
        }

        private static string WriteHtml(TextPart part)
        {
            var sb = new StringBuilder("<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\" /></head><body style=\"font-family:'" + part.Font.Name + "';font-size:" + part.Font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt\">\r\n");
            Walk(part, s =>
            {
                if (s.Length == 0) return;
                foreach (string p in s.TrimEnd('\n').Split('\n')) sb.Append("<p>").Append(p.Length == 0 ? "&nbsp;" : WebUtility.HtmlEncode(p)).Append("</p>\r\n");
            }, t =>
            {
                sb.Append("<table border=\"1\" style=\"border-collapse:collapse\">\r\n");
                foreach (var row in t.Cells2.GroupBy(c => c.Row))
                    sb.Append("<tr>").Append(string.Concat(row.OrderBy(c => c.Column).Select(c => "<td>" + WebUtility.HtmlEncode(c.Text) + "</td>"))).Append("</tr>\r\n");
                sb.Append("</table>\r\n");
            });
            foreach (Image i in part.Images.Where(i => i.Picture != null))
                using (var ms = new MemoryStream())
                {
                    i.Picture.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    sb.Append("<img src=\"data:image/png;base64,").Append(Convert.ToBase64String(ms.ToArray())).Append("\" />\r\n");
                }
            return sb.Append("</body></html>").ToString();
        }

        private static string ReadHtml(string html)
        {
            string body = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            body = Regex.Replace(body, @"\r?\n", " ");
            body = Regex.Replace(body, @"<br\s*/?>|</(p|div|tr|li|h\d)>", "\n", RegexOptions.IgnoreCase);
            body = Regex.Replace(body, @"</td>", "\t", RegexOptions.IgnoreCase);
            body = Regex.Replace(body, @"<[^>]+>", "");
            return WebUtility.HtmlDecode(body).Replace('\u00a0', ' ').Trim('\n', ' ');
        }

        /// <summary>The text shown by a page's content stream: its literal strings, a line per text block or line move.</summary>
        internal static string PdfPageText(byte[] content)
        {
            string ops = Encoding.GetEncoding(1252).GetString(content);
            var sb = new StringBuilder();
            foreach (Match m in Regex.Matches(ops, @"\((?:\\.|[^\\)])*\)|\b(ET|T\*|Td|TD)\b"))
            {
                if (m.Value[0] != '(') { if (sb.Length > 0 && sb[sb.Length - 1] != '\n') sb.Append('\n'); continue; }
                sb.Append(Regex.Replace(m.Value.Substring(1, m.Value.Length - 2), @"\\([nrt()\\]|[0-7]{1,3})", e => { string v = e.Groups[1].Value; return v == "n" ? "\n" : v == "r" ? "" : v == "t" ? "\t" : char.IsDigit(v[0]) ? ((char)Convert.ToInt32(v, 8)).ToString() : v; }));
            }
            return sb.ToString().TrimEnd('\n');
        }

        private static byte[] WriteDocx(TextPart part)
        {
            var paragraphs = PlainWithTables(part).TrimEnd('\n').Split('\n').Select(p => new XElement(W + "p", new XElement(W + "r", new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), p))));
            var document = new XDocument(new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W), new XElement(W + "body", paragraphs)));
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    Entry(zip, "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                    Entry(zip, "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                    Entry(zip, "word/document.xml", document.Declaration + document.ToString(SaveOptions.DisableFormatting));
                }
                return ms.ToArray();
            }
        }

        private static void Entry(ZipArchive zip, string name, string content)
        {
            using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(content);
        }

        /// <summary>A PDF of the part: its page size and margins, text paragraphs, tables, images, headers and footers as text.</summary>
        private static byte[] WritePdf(TextPart part, SaveSettings settings)
        {
            var tx = part as ServerTextControl;
            PageSize size = tx?.PageSize ?? new PageSize();
            PageMargins m = tx?.PageMargins ?? new PageMargins();
            var doc = new iTextSharp.text.Document(new iTextSharp.text.Rectangle(size.Width / 20f, size.Height / 20f), (float)m.Left / 20f, (float)m.Right / 20f, (float)m.Top / 20f, (float)m.Bottom / 20f);
            using (var ms = new MemoryStream())
            {
                iTextSharp.text.pdf.PdfWriter.GetInstance(doc, ms);
                if (settings != null)
                {
                    if (settings.DocumentTitle != null) doc.AddTitle(settings.DocumentTitle);
                    if (settings.DocumentSubject != null) doc.AddSubject(settings.DocumentSubject);
                    if (settings.Author != null) doc.AddAuthor(settings.Author);
                    if (settings.DocumentKeywords != null) doc.AddKeywords(string.Join(", ", settings.DocumentKeywords));
                }
                doc.AddCreator("TXTextControl stand-in");
                doc.Open();
                // Every PDF paragraph and cell uses Helvetica at the part's point size. The part's
                // font name is ignored, unlike TX Text Control, which embeds the document's own
                // fonts and formatting.
                var font = iTextSharp.text.FontFactory.GetFont(iTextSharp.text.FontFactory.HELVETICA, part.Font.SizeInPoints);
                // The header text is added once as the first paragraph and the footer text once as
                // the last. TX Text Control instead repeats headers and footers on every page.
                HeaderFooter header = tx?.HeadersAndFooters.GetItem(HeaderFooterType.Header);
                if (header != null && header.Text.Length > 0) doc.Add(new iTextSharp.text.Paragraph(header.Text, font));
                Walk(part, s =>
                {
                    foreach (string p in s.Length == 0 ? new string[0] : s.TrimEnd('\n').Split('\n')) doc.Add(new iTextSharp.text.Paragraph(p.Length == 0 ? " " : p, font));
                }, t =>
                {
                    var table = new iTextSharp.text.pdf.PdfPTable(t.Columns.Count) { WidthPercentage = 100 };
                    foreach (var row in t.Cells2.GroupBy(c => c.Row))
                    {
                        int used = 0;
                        foreach (TableCell c in row.OrderBy(c => c.Column)) { table.AddCell(new iTextSharp.text.Phrase(c.Text, font)); used++; }
                        for (; used < t.Columns.Count; used++) table.AddCell("");
                    }
                    doc.Add(table);
                });
                // Images are appended after all text and tables, each scaled to fit the page's
                // printable area, instead of at their place in the text as in TX Text Control. The
                // HTML writer likewise puts them at the end of the body.
                foreach (Image i in part.Images.Where(i => i.Picture != null))
                {
                    var png = new MemoryStream();
                    i.Picture.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    var pdfImage = iTextSharp.text.Image.GetInstance(png.ToArray());
                    pdfImage.ScaleToFit(doc.PageSize.Width - doc.LeftMargin - doc.RightMargin, doc.PageSize.Height - doc.TopMargin - doc.BottomMargin);
                    doc.Add(pdfImage);
                }
                HeaderFooter footer = tx?.HeadersAndFooters.GetItem(HeaderFooterType.Footer);
                if (footer != null && footer.Text.Length > 0) doc.Add(new iTextSharp.text.Paragraph(footer.Text, font));
                if (part.Text.Length == 0 && part.Tables.Count == 0 && part.Images.Count == 0) doc.Add(new iTextSharp.text.Paragraph(" ", font));
                doc.Close();
                return ms.ToArray();
            }
        }
    }
}

// Stand-in for TX Text Control .NET Server (namespace TXTextControl): a headless text control. It keeps the
// document's text, text fields, links, tables, images, sections and headers/footers, pages it by lines, and loads
// and saves plain text, RTF, HTML, its own XML form (InternalFormat/InternalUnicodeFormat/XMLFormat), WordprocessingML
// (.docx) and PDF (written with iTextSharp, read back as text). Binary Word (.doc) can't be written by .NET here and
// is refused with NotSupportedException. Character formatting is kept on the selection only, not per character.
// Positions are 0-based character positions in Text, but links and targets start at 1 (as the code reads them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace TXTextControl
{
    public enum StringStreamType { RichTextFormat = 1, HTMLFormat = 2, PlainText = 3, XMLFormat = 4, CascadingStylesheet = 5 }
    public enum BinaryStreamType { InternalFormat = 1, InternalUnicodeFormat = 2, MSWord = 3, WordprocessingML = 4, AdobePDF = 5, AdobePDFA = 6, XMLFormat = 7 }
    public enum SectionBreakKind { BeginAtNewLine, BeginAtNewPage }
    [Flags] public enum HeaderFooterType { Header = 1, Footer = 2, HeaderOnFirstPage = 4, FooterOnFirstPage = 8, All = 15 }
    [Flags] public enum ImageInsertionMode { AsCharacter = 1, DisplaceCompleteLines = 2, DisplaceText = 4, AboveTheText = 8, BelowTheText = 16, MoveWithText = 32, FixedOnPage = 64, AbsolutePosition = 128, DisallowMove = 256, ImageInsertModeAdjustPageCount = 512 }
    public enum FontUnderlineStyle { None, Single, Doubled, Words, WordSingle, StyleDouble, StyleSingleAccounting }
    public enum HorizontalAlignment { Left, Center, Right, Justify }
    [Flags] public enum AppendSettings { None = 0, StartWithNewParagraph = 1, StartWithNewSection = 2, PreventParagraphMerge = 4, UseDestinationStyles = 8 }
    public enum NumberFormat { ArabicNumbers, RomanNumbers, Letters }
    public enum MeasuringUnit { Twip, Pixel, Percentage, Point, Inch, Centimeter }
    public enum ImageSaveMode { SaveAsData, FileReference, Link }
    [Flags] public enum FindOptions { None = 0, MatchCase = 1, MatchWholeWord = 2, Reverse = 4 }
    public enum ViewMode { PageView, Normal, SimpleControl }
    public enum ClipboardFormat { Text, Bitmap, RichText }
    public enum TextFieldPosition { InsideTextField, OutsideTextField }

    /// <summary>A text font by name and size in points; the code names the type only.</summary>
    public class Font
    {
        public string Name { get; set; }
        public float Size { get; set; }
    }

    public static class ControlChars
    {
        public const char NewLine = '\n';
        public const char Tab = '\t';
    }

    /// <summary>Text with fields, links, tables and images: the body of a control, a header or a footer.</summary>
    public abstract class TextPart
    {
        internal System.Text.StringBuilder text = new System.Text.StringBuilder();
        private Selection selection;
        private int inputPosition;

        protected TextPart()
        {
            TextFields = new TextFieldCollection(this);
            Images = new ImageCollection(this);
            Tables = new TableCollection(this);
            DocumentLinks = new DocumentLinkCollection(this);
            DocumentTargets = new DocumentTargetCollection(this);
            HypertextLinks = new HypertextLinkCollection(this);
            TextChars = new TextCharCollection(this);
            Barcodes = new BarcodeCollection(this);
        }

        public string Text { get { return text.ToString(); } set { text.Clear(); TextFields.Items.Clear(); Replace(0, 0, value ?? ""); } }
        public TextFieldCollection TextFields { get; }
        public ImageCollection Images { get; }
        public TableCollection Tables { get; }
        public DocumentLinkCollection DocumentLinks { get; }
        public DocumentTargetCollection DocumentTargets { get; }
        public HypertextLinkCollection HypertextLinks { get; }
        public TextCharCollection TextChars { get; }
        public BarcodeCollection Barcodes { get; }
        public System.Drawing.Font Font { get; set; } = new System.Drawing.Font("Arial", 10f);
        public LineCollection Lines => new LineCollection(this);

        public Selection Selection
        {
            get { return selection ?? (selection = new Selection(inputPosition, 0) { Owner = this }); }
            set { selection = value; if (value != null) { value.Owner = this; inputPosition = Math.Min(value.Start, text.Length); } }
        }

        public InputPosition InputPosition
        {
            get { return new InputPosition(inputPosition) { Owner = this }; }
            set { inputPosition = Math.Max(0, Math.Min(value.TextPosition, text.Length)); selection = null; }
        }

        public void Select(int start, int length) { Selection = new Selection(start, length); }

        /// <summary>
        /// MatchWholeWord is ignored in this stub, unlike TX Text Control, which then matches whole
        /// words only. The start is clamped into the text, and with Reverse the search runs back
        /// from it.
        /// </summary>
        public int Find(string value, int start, FindOptions options)
        {
            var comparison = (options & FindOptions.MatchCase) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            string all = Text;
            start = Math.Max(0, Math.Min(start, all.Length));
            int at = (options & FindOptions.Reverse) != 0 ? all.LastIndexOf(value, start, comparison) : all.IndexOf(value, start, comparison);
            if (at >= 0) Select(at, value.Length);
            return at;
        }

        public void Clear()
        {
            text.Clear();
            TextFields.Items.Clear();
            Images.Items.Clear();
            Tables.Items.Clear();
            DocumentLinks.Items.Clear();
            DocumentTargets.Items.Clear();
            HypertextLinks.Items.Clear();
            inputPosition = 0;
            selection = null;
        }

        /// <summary>Replaces length characters at start with value, moving the fields, tables and images after it.</summary>
        internal void Replace(int start, int length, string value)
        {
            start = Math.Max(0, Math.Min(start, text.Length));
            length = Math.Max(0, Math.Min(length, text.Length - start));
            text.Remove(start, length).Insert(start, value);
            int delta = value.Length - length, end = start + length;
            foreach (TextField f in TextFields.Items.ToList())
            {
                int fEnd = f.Position + f.Length;
                if (f.Position >= end && (length > 0 || f.Position > start)) f.Position += delta;
                else if (f.Position <= start && fEnd >= end && !(length == 0 && fEnd == start && f.Length > 0)) f.Length += delta;
                else if (f.Position >= start && fEnd <= end && length > 0) TextFields.Items.Remove(f);
                else if (f.Position < end && fEnd > start) { int ns = Math.Min(f.Position, start); f.Length = Math.Max(fEnd, end) + delta - ns; f.Position = ns; }
            }
            foreach (Table t in Tables.Items) if (t.TextPosition > start) t.TextPosition = Math.Max(start, t.TextPosition + delta);
            foreach (Image i in Images.Items) if (i.TextPosition > start) i.TextPosition = Math.Max(start, i.TextPosition + delta);
            inputPosition = start + value.Length;
            selection = null;
        }

        internal int InsertAtInput(string value) { int at = Math.Min(inputPosition, text.Length); Replace(at, 0, value); return at; }

        /// <summary>Loads the document into this part in place of its content.</summary>
        public void Load(string data, StringStreamType type) { Clear(); TextFormats.Read(this, data, type); inputPosition = 0; }
        /// <summary>
        /// The load settings are ignored in this stub, whereas in TX Text Control they steer the
        /// load and take back values read from the document.
        /// </summary>
        public void Load(string data, StringStreamType type, LoadSettings settings) { Load(data, type); }
        public void Load(byte[] data, BinaryStreamType type) { Clear(); TextFormats.Read(this, data, type); inputPosition = 0; }
        public void Load(byte[] data, BinaryStreamType type, LoadSettings settings) { Load(data, type); }

        public void Save(out string data, StringStreamType type) { data = TextFormats.Write(this, type); }
        public void Save(out string data, StringStreamType type, SaveSettings settings) { data = TextFormats.Write(this, type); }
        public void Save(out byte[] data, BinaryStreamType type) { data = TextFormats.Write(this, type, null); }
        public void Save(out byte[] data, BinaryStreamType type, SaveSettings settings) { data = TextFormats.Write(this, type, settings); }

        /// <summary>Inserts another part's content at position, with its fields, tables and images.</summary>
        internal void InsertPart(TextPart source, int position)
        {
            Replace(position, 0, source.Text);
            foreach (TextField f in source.TextFields.Items) TextFields.Items.Add(new TextField { Owner = this, Position = f.Position + position, Length = f.Length, Name = f.Name, ID = f.ID, Editable = f.Editable });
            foreach (Table t in source.Tables.Items) { t.Owner = this; t.TextPosition += position; Tables.Items.Add(t); }
            foreach (Image i in source.Images.Items) { i.TextPosition += position; Images.Items.Add(i); }
            TextFields.Items.Sort((a, b) => a.Position.CompareTo(b.Position));
        }
    }

    public class ServerTextControl : TextPart, IDisposable
    {
        public ServerTextControl() { Sections = new SectionCollection(this); }

        public SectionCollection Sections { get; }
        public HeaderFooterCollection HeadersAndFooters => Sections.GetItem(1).HeadersAndFooters;
        public PageMargins PageMargins { get { return Sections.GetItem(1).Format.PageMargins; } set { Sections.GetItem(1).Format.PageMargins = value; } }
        public PageSize PageSize { get { return Sections.GetItem(1).Format.PageSize; } set { Sections.GetItem(1).Format.PageSize = value; } }
        public MeasuringUnit PageUnit { get; set; } = MeasuringUnit.Twip;
        /// <summary>Kept only: a headless control has no spell checker.</summary>
        public bool IsSpellCheckingEnabled { get; set; }

        /// <summary>Lines that fit on one page at the control's font, from the first section's page size and margins (twips).</summary>
        internal int LinesPerPage
        {
            get
            {
                // Every line is counted as font size × 20 × 1.2 twips, and lines are only counted,
                // never wrapped. For example, 10 pt gives 240 twips, and Letter with 1-inch
                // margins gives (15840 − 2880) / 240 = 54 lines per page. TX Text Control lays out
                // wrapped lines, so its page count can differ.
                double lineTwips = Font.SizeInPoints * 20 * 1.2;
                double usable = PageSize.Height - PageMargins.Top - PageMargins.Bottom;
                return Math.Max(1, (int)(usable / lineTwips));
            }
        }

        public int Pages => GetPages().Count;
        public PageCollection GetPages() { return new PageCollection(this); }

        /// <summary>
        /// Create only clears the text here. TX Text Control needs Create before the control can be
        /// used, while this stub works without it.
        /// </summary>
        public void Create() { Clear(); }
        /// <summary>
        /// Nothing is released here, unlike TX Text Control, which frees the control's resources on
        /// Dispose.
        /// </summary>
        public void Dispose() { }

        public void Append(string data, StringStreamType type) { Append(data, type, AppendSettings.None); }

        public void Append(string data, StringStreamType type, AppendSettings settings)
        {
            var part = new ServerTextControl();
            part.Load(data, type);
            Append(part, settings);
        }

        public void Append(byte[] data, BinaryStreamType type, AppendSettings settings)
        {
            var part = new ServerTextControl();
            part.Load(data, type);
            Append(part, settings);
        }

        private void Append(ServerTextControl part, AppendSettings settings)
        {
            if ((settings & (AppendSettings.StartWithNewParagraph | AppendSettings.StartWithNewSection)) != 0 && text.Length > 0 && text[text.Length - 1] != '\n') Replace(text.Length, 0, "\n");
            if ((settings & AppendSettings.StartWithNewSection) != 0 && text.Length > 0) Sections.Add(SectionBreakKind.BeginAtNewPage);
            InsertPart(part, text.Length);
        }
    }

    public class LoadSettings { }

    public class SaveSettings
    {
        public string Author { get; set; }
        public DateTime CreationDate { get; set; } = DateTime.Now;
        public string DocumentTitle { get; set; }
        public string DocumentSubject { get; set; }
        public string[] DocumentKeywords { get; set; }
        public int ImageCompressionQuality { get; set; } = 100;
        public int ImageMaxResolution { get; set; }
    }

    public class Selection
    {
        public Selection() { }
        public Selection(int start, int length) { Start = start; Length = length; }

        internal TextPart Owner { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Strikeout { get; set; }
        public FontUnderlineStyle Underline { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public Color ForeColor { get; set; }
        public ParagraphFormat ParagraphFormat { get; set; } = new ParagraphFormat();

        /// <summary>The selected text; setting it replaces the selection, and the control's caret then follows the new text.</summary>
        public string Text
        {
            get { return Owner == null ? "" : Owner.Text.Substring(Math.Min(Start, Owner.text.Length), Math.Max(0, Math.Min(Length, Owner.text.Length - Math.Min(Start, Owner.text.Length)))); }
            set { if (Owner == null) return; int start = Math.Min(Start, Owner.text.Length); Owner.Replace(start, Length, value ?? ""); Start = start; Length = (value ?? "").Length; }
        }

        /// <summary>Replaces the selection with the loaded document.</summary>
        public void Load(string data, StringStreamType type)
        {
            var part = new ServerTextControl();
            part.Load(data, type);
            Replace(part);
        }

        public void Load(byte[] data, BinaryStreamType type)
        {
            var part = new ServerTextControl();
            part.Load(data, type);
            Replace(part);
        }

        private void Replace(TextPart part)
        {
            if (Owner == null) return;
            int start = Math.Min(Start, Owner.text.Length);
            Owner.Replace(start, Length, "");
            Owner.InsertPart(part, start);
            Start = start;
            Length = part.text.Length;
        }

        public void Save(out string data, StringStreamType type)
        {
            // Only the selected plain text is saved here: fields, tables, images and formatting
            // are dropped, whereas TX Text Control saves the selection with them.
            var part = new ServerTextControl();
            part.Replace(0, 0, Text);
            part.Save(out data, type);
        }
    }

    public class ParagraphFormat
    {
        public HorizontalAlignment Alignment { get; set; }
        public int LeftIndent { get; set; }
        public int RightIndent { get; set; }
        public int HangingIndent { get; set; }
    }

    public class InputPosition
    {
        public InputPosition(int textPosition) { TextPosition = textPosition; }
        /// <summary>
        /// textFieldPosition is ignored in this stub, unlike TX Text Control, where it decides
        /// whether a position at a field's edge lies inside or outside the field.
        /// </summary>
        public InputPosition(int textPosition, TextFieldPosition textFieldPosition) { TextPosition = textPosition; }

        internal TextPart Owner { get; set; }
        public int TextPosition { get; }

        /// <summary>1-based line of the position.</summary>
        public int Line => Owner == null ? 1 : Owner.text.ToString(0, Math.Min(TextPosition, Owner.text.Length)).Count(c => c == '\n') + 1;

        /// <summary>1-based page of the position.</summary>
        public int Page => Owner is ServerTextControl tx ? (Line - 1) / tx.LinesPerPage + 1 : 1;

        /// <summary>Where the position's line starts, in twips from the top-left of the document.</summary>
        public Point Location
        {
            get
            {
                var tx = Owner as ServerTextControl;
                if (tx == null) return Point.Empty;
                int lineTwips = (int)(tx.Font.SizeInPoints * 20 * 1.2);
                int lineOnPage = (Line - 1) % tx.LinesPerPage;
                return new Point((int)tx.PageMargins.Left, (Page - 1) * tx.PageSize.Height + (int)tx.PageMargins.Top + lineOnPage * lineTwips);
            }
        }
    }

    public class PageMargins
    {
        public PageMargins() : this(1440, 1440, 1440, 1440) { }
        public PageMargins(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>Page size in twips (Letter by default).</summary>
    public class PageSize
    {
        public PageSize() : this(12240, 15840) { }
        public PageSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class TextField
    {
        public TextField() { }
        public TextField(string text) { Text = text; }

        internal TextPart Owner { get; set; }
        private string pendingText = "";
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>The first character of the field, one-based (<see cref="Position"/> + 1).</summary>
        public int Start { get { return Position + 1; } }
        internal int Position { get; set; }
        public int Length { get; internal set; }
        public bool Editable { get; set; } = true;
        public bool Deleteable { get; set; } = true;

        public string Text
        {
            get { return Owner == null ? pendingText : Owner.text.ToString(Position, Math.Min(Length, Owner.text.Length - Position)); }
            set { if (Owner == null) { pendingText = value ?? ""; return; } int start = Position; Owner.Replace(Position, Length, value ?? ""); Position = start; Length = (value ?? "").Length; }
        }

        internal void Attach(TextPart owner)
        {
            Owner = owner;
            Position = owner.InsertAtInput(pendingText);
            Length = pendingText.Length;
        }
    }

    public class PageNumberField : TextField
    {
        public PageNumberField() { }
        public PageNumberField(int startNumber, NumberFormat numberFormat) { StartNumber = startNumber; NumberFormat = numberFormat; }
        public int StartNumber { get; set; } = 1;
        public NumberFormat NumberFormat { get; set; }
        public bool ShowNumberOfPages { get; set; }
        public bool DoubledInputPosition { get; set; }
    }

    public abstract class PartCollection<T> : IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();
        protected PartCollection(TextPart owner) { Owner = owner; }
        internal TextPart Owner { get; }
        public int Count => Items.Count;
        /// <summary>Enumerates a snapshot, so the document may change (fields filled, templates inserted) while it is walked, as the real control allows.</summary>
        public IEnumerator<T> GetEnumerator() { return Items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TextFieldCollection : PartCollection<TextField>
    {
        internal TextFieldCollection(TextPart owner) : base(owner) { }

        /// <summary>Inserts the field's text at the input position.</summary>
        public bool Add(TextField field)
        {
            field.Attach(Owner);
            Items.Add(field);
            Items.Sort((a, b) => a.Position.CompareTo(b.Position));
            return true;
        }

        public TextField GetItem(int id) { return Items.FirstOrDefault(f => f.ID == id); }

        /// <summary>The field at the input position, or null.</summary>
        public TextField GetItem() { int at = Owner.InputPosition.TextPosition; return Items.FirstOrDefault(f => at >= f.Position && at <= f.Position + f.Length); }

        /// <summary>Removes the field; its text stays in the document unless keepText is false.</summary>
        public bool Remove(TextField field, bool keepText = true)
        {
            if (!Items.Remove(field)) return false;
            if (!keepText) Owner.Replace(field.Position, field.Length, "");
            return true;
        }

        public bool Remove(TextField field) { return Remove(field, true); }
    }

    public class PageNumberFieldCollection : IEnumerable<PageNumberField>
    {
        private readonly HeaderFooter owner;
        private readonly List<PageNumberField> items = new List<PageNumberField>();
        internal PageNumberFieldCollection(HeaderFooter owner) { this.owner = owner; }
        public int Count => items.Count;

        /// <summary>Adds the field at the input position; its text is the page number on page 1 of the document.</summary>
        public bool Add(PageNumberField field)
        {
            field.Text = field.StartNumber.ToString();
            owner.TextFields.Add(field);
            items.Add(field);
            return true;
        }

        public IEnumerator<PageNumberField> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Image
    {
        public Image() { }
        public Image(System.Drawing.Image image) { Picture = new Bitmap(image); }
        public Image(Stream stream) { Picture = new Bitmap(stream); }

        internal Bitmap Picture { get; set; }
        public string Name { get; set; }
        public string FileName { get { return fileName; } set { fileName = value; if (File.Exists(value)) Picture = new Bitmap(value); } }
        private string fileName;
        public Size Size => Picture == null ? Size.Empty : new Size(Picture.Width * 15 * HorizontalScaling / 100, Picture.Height * 15 * VerticalScaling / 100);
        public int HorizontalScaling { get; set; } = 100;
        public int VerticalScaling { get; set; } = 100;
        public bool Moveable { get; set; } = true;
        public bool Sizeable { get; set; } = true;
        public int TextPosition { get; internal set; }
        public int Page { get; internal set; }
        public Point Location { get; internal set; }
        public ImageInsertionMode InsertionMode { get; internal set; } = ImageInsertionMode.AsCharacter;
        public ImageSaveMode SaveMode { get; set; }
        public int FilterIndex { get; set; }
        public int ExportFilterIndex { get; set; }
        public int ExportCompressionQuality { get; set; }
        public int ExportMaxResolution { get; set; }
    }

    public class ImageCollection : PartCollection<Image>
    {
        internal ImageCollection(TextPart owner) : base(owner) { }

        /// <summary>The file types an image can be loaded from (through System.Drawing).</summary>
        public string ImportFilters => "Bitmap|*.bmp|JPEG|*.jpg;*.jpeg|PNG|*.png|GIF|*.gif|TIFF|*.tif;*.tiff|Icon|*.ico";

        /// <summary>Adds the image as a character at textPosition (-1: at the input position).</summary>
        public bool Add(Image image, int textPosition)
        {
            image.TextPosition = textPosition < 0 ? Owner.InputPosition.TextPosition : Math.Min(textPosition, Owner.text.Length);
            Items.Add(image);
            return true;
        }

        public bool Add(Image image, HorizontalAlignment alignment, int textPosition, ImageInsertionMode insertionMode)
        {
            image.InsertionMode = insertionMode;
            return Add(image, textPosition);
        }

        /// <summary>Adds the image on a page at a location (twips).</summary>
        public bool Add(Image image, int page, Point location, ImageInsertionMode insertionMode)
        {
            image.Page = page;
            image.Location = location;
            image.InsertionMode = insertionMode;
            image.TextPosition = Owner.InputPosition.TextPosition;
            Items.Add(image);
            return true;
        }

        public bool Remove(Image image) { return Items.Remove(image); }
    }

    public class TableCellFormat
    {
        public Color BackColor { get; set; } = Color.White;
        public int LeftBorderWidth { get; set; }
        public int RightBorderWidth { get; set; }
        public int TopBorderWidth { get; set; }
        public int BottomBorderWidth { get; set; }
        public Color LeftBorderColor { get; set; }
        public Color RightBorderColor { get; set; }
        public Color TopBorderColor { get; set; }
        public Color BottomBorderColor { get; set; }
    }

    public class TableCell
    {
        public int Row { get; internal set; }
        public int Column { get; internal set; }
        public string Text { get; set; } = "";
        public TableCellFormat CellFormat { get; set; } = new TableCellFormat();
        internal Table Table { get; set; }

        /// <summary>Makes the cell's text the selection of the part that holds its table.</summary>
        public void Select() { if (Table?.Owner != null) Table.Owner.Selection = new Selection(Table.TextPosition, Text.Length); }
    }

    public class TableColumn
    {
        public int Column { get; internal set; }
        public int Width { get; set; }
    }

    public class TableRow
    {
        public int Row { get; internal set; }
    }

    public class TableCellCollection : IEnumerable<TableCell>
    {
        private readonly Table table;
        internal TableCellCollection(Table table) { this.table = table; }
        public int Count => table.Cells2.Count;

        /// <summary>The cell at 1-based row and column, or null.</summary>
        public TableCell GetItem(int row, int column) { return table.Cells2.FirstOrDefault(c => c.Row == row && c.Column == column); }
        public IEnumerator<TableCell> GetEnumerator() { return table.Cells2.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TableColumnCollection : IEnumerable<TableColumn>
    {
        internal readonly List<TableColumn> Items = new List<TableColumn>();
        public int Count => Items.Count;
        public TableColumn GetItem(int column) { return Items.FirstOrDefault(c => c.Column == column); }
        public IEnumerator<TableColumn> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TableRowCollection : IEnumerable<TableRow>
    {
        private readonly Table table;
        internal TableRowCollection(Table table) { this.table = table; }
        public int Count => table.RowCount;

        /// <summary>Removes every row but the first and empties it.</summary>
        public void Clear() { table.RowCount = Math.Min(table.RowCount, 1); table.Cells2.RemoveAll(c => c.Row > 1); table.Cells2.ForEach(c => c.Text = ""); }
        public IEnumerator<TableRow> GetEnumerator() { return Enumerable.Range(1, table.RowCount).Select(r => new TableRow { Row = r }).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A table standing at a text position; its cells hold plain text.</summary>
    public class Table
    {
        internal readonly List<TableCell> Cells2 = new List<TableCell>();

        internal Table(TextPart owner, int rows, int columns, int id)
        {
            Owner = owner;
            ID = id;
            RowCount = rows;
            Cells = new TableCellCollection(this);
            Rows = new TableRowCollection(this);
            Columns = new TableColumnCollection();
            int width = owner is ServerTextControl tx ? (int)((tx.PageSize.Width - tx.PageMargins.Left - tx.PageMargins.Right) / Math.Max(1, columns)) : 1440;
            for (int c = 1; c <= columns; c++) Columns.Items.Add(new TableColumn { Column = c, Width = width });
            for (int r = 1; r <= rows; r++) for (int c = 1; c <= columns; c++) Cells2.Add(new TableCell { Row = r, Column = c, Table = this });
        }

        internal TextPart Owner { get; set; }
        internal int RowCount { get; set; }
        public int ID { get; }
        public int TextPosition { get; internal set; }
        public TableCellCollection Cells { get; }
        public TableColumnCollection Columns { get; }
        public TableRowCollection Rows { get; }

        private Rectangle? selectedCells;

        /// <summary>Selects the cells from (startRow, startColumn) to (endRow, endColumn) for MergeCells.</summary>
        public void Select(int startRow, int startColumn, int endRow, int endColumn) { selectedCells = Rectangle.FromLTRB(startColumn, startRow, endColumn, endRow); }

        /// <summary>Joins the selected cells (all cells when none are selected) of each row into its first cell.</summary>
        public bool MergeCells()
        {
            Rectangle? range = selectedCells;
            selectedCells = null;
            foreach (var row in Cells2.Where(c => range == null || (c.Row >= range.Value.Top && c.Row <= range.Value.Bottom && c.Column >= range.Value.Left && c.Column <= range.Value.Right)).GroupBy(c => c.Row).ToList())
            {
                TableCell first = row.OrderBy(c => c.Column).First();
                first.Text = string.Join(" ", row.OrderBy(c => c.Column).Select(c => c.Text).Where(t => t.Length > 0));
                Cells2.RemoveAll(c => row.Contains(c) && c != first);
            }
            return true;
        }
    }

    public class TableCollection : PartCollection<Table>
    {
        internal TableCollection(TextPart owner) : base(owner) { }

        /// <summary>Adds a rows x columns table at the input position; false when the id is taken.</summary>
        public bool Add(int rows, int columns, int id)
        {
            if (rows < 1 || columns < 1 || Items.Any(t => t.ID == id && id != 0)) return false;
            Items.Add(new Table(Owner, rows, columns, id) { TextPosition = Owner.InputPosition.TextPosition });
            return true;
        }

        public Table GetItem(int id) { return Items.FirstOrDefault(t => t.ID == id); }
        public Table GetItem() { return Items.LastOrDefault(); }
    }

    public class DocumentTarget
    {
        public DocumentTarget(string targetName) { TargetName = targetName; }
        public string TargetName { get; set; }
        public int Start { get; internal set; }
    }

    public class DocumentLink
    {
        public DocumentLink(string text, DocumentTarget target) { Text = text; DocumentTarget = target; }
        public string Text { get; set; }
        public DocumentTarget DocumentTarget { get; set; }

        /// <summary>1-based position of the link's first character.</summary>
        public int Start { get; internal set; }
        public int Length => Text?.Length ?? 0;
    }

    public class HypertextLink
    {
        public HypertextLink(string text, string target) { Text = text; Target = target; }
        public string Text { get; set; }
        public string Target { get; set; }
        public int Start { get; internal set; }
    }

    public class DocumentTargetCollection : PartCollection<DocumentTarget>
    {
        internal DocumentTargetCollection(TextPart owner) : base(owner) { }
        public bool Add(DocumentTarget target) { target.Start = Owner.InputPosition.TextPosition + 1; Items.Add(target); return true; }
    }

    public class DocumentLinkCollection : PartCollection<DocumentLink>
    {
        internal DocumentLinkCollection(TextPart owner) : base(owner) { }
        public bool Add(DocumentLink link) { link.Start = Owner.InsertAtInput(link.Text ?? "") + 1; Items.Add(link); return true; }
    }

    public class HypertextLinkCollection : PartCollection<HypertextLink>
    {
        internal HypertextLinkCollection(TextPart owner) : base(owner) { }
        public bool Add(HypertextLink link) { link.Start = Owner.InsertAtInput(link.Text ?? "") + 1; Items.Add(link); return true; }
    }

    public class TextCharCollection
    {
        private readonly TextPart owner;
        internal TextCharCollection(TextPart owner) { this.owner = owner; }
        public int Count => owner.text.Length;

        /// <summary>Inserts the character at the input position.</summary>
        public bool Add(char c) { owner.InsertAtInput(c.ToString()); return true; }
    }

    public class BarcodeCollection : PartCollection<TXTextControl.DataVisualization.BarcodeFrame>
    {
        internal BarcodeCollection(TextPart owner) : base(owner) { }

        /// <summary>Adds the barcode frame as a character at textPosition (-1: at the input position).</summary>
        public bool Add(TXTextControl.DataVisualization.BarcodeFrame frame, int textPosition)
        {
            frame.TextPosition = textPosition < 0 ? Owner.InputPosition.TextPosition : textPosition;
            Items.Add(frame);
            return true;
        }
    }

    public class Line
    {
        public int Number { get; internal set; }
        public int Start { get; internal set; }
        public int Length { get; internal set; }
        public int Page { get; internal set; }
        public string Text { get; internal set; }

        /// <summary>The line's text rectangle in twips on its page.</summary>
        public Rectangle TextBounds { get; internal set; }
    }

    public class LineCollection : IEnumerable<Line>
    {
        private readonly List<Line> lines = new List<Line>();

        internal LineCollection(TextPart owner)
        {
            var tx = owner as ServerTextControl;
            int perPage = tx?.LinesPerPage ?? int.MaxValue;
            int lineTwips = (int)(owner.Font.SizeInPoints * 20 * 1.2);
            int left = (int)(tx?.PageMargins.Left ?? 0), top = (int)(tx?.PageMargins.Top ?? 0);
            int start = 0, n = 0;
            using (var bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Lines are split only at '\n' and never wrap at the page width, unlike TX Text
                // Control, whose lines are the laid-out lines. A long paragraph is therefore one
                // Line whose TextBounds width can run past the right margin.
                foreach (string line in owner.Text.Split('\n'))
                {
                    int width = (int)(g.MeasureString(line, owner.Font).Width * 15);
                    int onPage = perPage == int.MaxValue ? n : n % perPage;
                    lines.Add(new Line { Number = n + 1, Start = start, Length = line.Length, Text = line, Page = perPage == int.MaxValue ? 1 : n / perPage + 1, TextBounds = new Rectangle(left, top + onPage * lineTwips, width, lineTwips) });
                    start += line.Length + 1;
                    n++;
                }
            }
        }

        public int Count => lines.Count;

        /// <summary>The line by its 1-based number.</summary>
        public Line this[int number] => GetItem(number);
        public Line GetItem(int number) { return lines.FirstOrDefault(l => l.Number == number); }
        public IEnumerator<Line> GetEnumerator() { return lines.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Page
    {
        [Flags] public enum PageContent { Text = 1, Images = 2, Headers = 4, All = 7, WithAllHidden = 8 }

        internal ServerTextControl Owner { get; set; }
        internal List<Line> PageLines { get; set; }
        public int Number { get; internal set; }
        public int Start { get; internal set; }
        public int Length { get; internal set; }

        /// <summary>The page in twips, at its place in the document.</summary>
        public Rectangle Bounds => new Rectangle(0, (Number - 1) * Owner.PageSize.Height, Owner.PageSize.Width, Owner.PageSize.Height);
        public Rectangle TextBounds => new Rectangle((int)Owner.PageMargins.Left, (int)Owner.PageMargins.Top, (int)(Owner.PageSize.Width - Owner.PageMargins.Left - Owner.PageMargins.Right), (int)(Owner.PageSize.Height - Owner.PageMargins.Top - Owner.PageMargins.Bottom));

        /// <summary>Makes the page's text the control's selection.</summary>
        public void Select() { Owner.Selection = new Selection(Start, Length); }

        /// <summary>Draws the page's lines (and, with Images, its images) at the given resolution in dpi.</summary>
        public Bitmap GetImage(int resolution, PageContent content)
        {
            // Only the lines are drawn, all in the control's one font. Headers, footers and
            // character formatting are never drawn, even with PageContent.Headers, unlike TX Text
            // Control, which renders the page as it is laid out.
            double scale = resolution / 1440.0;
            var bmp = new Bitmap(Math.Max(1, (int)(Owner.PageSize.Width * scale)), Math.Max(1, (int)(Owner.PageSize.Height * scale)));
            bmp.SetResolution(resolution, resolution);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                foreach (Line line in PageLines)
                    g.DrawString(line.Text, Owner.Font, Brushes.Black, (float)(line.TextBounds.X * scale), (float)(line.TextBounds.Y * scale));
                if ((content & (PageContent.Images | PageContent.WithAllHidden)) != 0)
                    foreach (Image i in Owner.Images.Where(i => i.Picture != null && (i.Page == Number || (i.Page == 0 && i.TextPosition >= Start && i.TextPosition <= Start + Length))))
                        g.DrawImage(i.Picture, (float)(i.Location.X * scale), (float)(i.Location.Y * scale), (float)(i.Size.Width * scale), (float)(i.Size.Height * scale));
            }
            return bmp;
        }
    }

    public class PageCollection : IEnumerable<Page>
    {
        private readonly List<Page> pages = new List<Page>();

        internal PageCollection(ServerTextControl owner)
        {
            List<Line> lines = owner.Lines.ToList();
            foreach (var group in lines.GroupBy(l => l.Page))
            {
                Line first = group.First(), last = group.Last();
                pages.Add(new Page { Owner = owner, Number = group.Key, Start = first.Start, Length = last.Start + last.Length - first.Start, PageLines = group.ToList() });
            }
        }

        public int Count => pages.Count;
        public Page GetItem(int number) { return pages.FirstOrDefault(p => p.Number == number); }
        public IEnumerator<Page> GetEnumerator() { return pages.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SectionFormat
    {
        public PageMargins PageMargins { get; set; } = new PageMargins();
        public PageSize PageSize { get; set; } = new PageSize();
        public SectionBreakKind BreakKind { get; set; } = SectionBreakKind.BeginAtNewPage;
    }

    public class Section
    {
        internal Section(int number, int start) { Number = number; Start = start; HeadersAndFooters = new HeaderFooterCollection(); }
        public int Number { get; }
        public int Start { get; }
        public SectionFormat Format { get; set; } = new SectionFormat();
        public HeaderFooterCollection HeadersAndFooters { get; }
    }

    public class SectionCollection : IEnumerable<Section>
    {
        private readonly ServerTextControl owner;
        private readonly List<Section> items = new List<Section>();
        internal SectionCollection(ServerTextControl owner) { this.owner = owner; items.Add(new Section(1, 0)); }

        public int Count => items.Count;

        /// <summary>Starts a new section at the input position.</summary>
        public bool Add(SectionBreakKind kind) { AddAndGet(kind); return true; }

        public Section AddAndGet(SectionBreakKind kind)
        {
            var section = new Section(items.Count + 1, owner.InputPosition.TextPosition);
            section.Format.BreakKind = kind;
            section.Format.PageMargins = new PageMargins(owner.PageMargins.Left, owner.PageMargins.Top, owner.PageMargins.Right, owner.PageMargins.Bottom);
            section.Format.PageSize = new PageSize(owner.PageSize.Width, owner.PageSize.Height);
            items.Add(section);
            return section;
        }

        /// <summary>The section at the input position.</summary>
        public Section GetItem() { int at = owner.InputPosition.TextPosition; return items.Last(s => s.Start <= at); }
        public Section GetItem(int number) { return items.FirstOrDefault(s => s.Number == number); }

        /// <summary>The section by its 1-based number.</summary>
        public Section this[int number] => GetItem(number);
        public IEnumerator<Section> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class HeaderFooter : TextPart
    {
        internal HeaderFooter(HeaderFooterType type) { Type = type; PageNumberFields = new PageNumberFieldCollection(this); }
        public HeaderFooterType Type { get; }
        public int Distance { get; set; } = 720;
        public bool ConnectedToPrevious { get; set; }
        public PageNumberFieldCollection PageNumberFields { get; }
    }

    public class HeaderFooterCollection : IEnumerable<HeaderFooter>
    {
        private readonly List<HeaderFooter> items = new List<HeaderFooter>();
        public int Count => items.Count;

        public bool Add(HeaderFooterType type)
        {
            bool added = false;
            foreach (HeaderFooterType t in new[] { HeaderFooterType.Header, HeaderFooterType.Footer, HeaderFooterType.HeaderOnFirstPage, HeaderFooterType.FooterOnFirstPage })
                if ((type & t) != 0 && GetItem(t) == null) { items.Add(new HeaderFooter(t)); added = true; }
            return added;
        }

        public HeaderFooter GetItem(HeaderFooterType type) { return items.FirstOrDefault(h => h.Type == type); }
        public void Remove(HeaderFooterType type) { items.RemoveAll(h => (type & h.Type) != 0); }
        public IEnumerator<HeaderFooter> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace TXTextControl.Barcode
{
    public enum BarcodeType { QRCode, DataMatrix, Code128, EAN13, PDF417 }

    /// <summary>A barcode placed in a document; it keeps its type, text and bounds.</summary>
    public class TXBarcodeControl
    {
        public BarcodeType BarcodeType { get; set; }
        public string Text { get; set; }
        public int UpperTextLength { get; set; }
        public System.Drawing.Rectangle Bounds { get; set; }
    }
}

namespace TXTextControl.DataVisualization
{
    /// <summary>A frame placing a barcode in the text.</summary>
    public class BarcodeFrame
    {
        public BarcodeFrame(TXTextControl.Barcode.TXBarcodeControl barcode) { Barcode = barcode; }
        public TXTextControl.Barcode.TXBarcodeControl Barcode { get; }
        public int TextPosition { get; internal set; }
    }
}

/*
 * Lets template filling code work the same way with a server control or a screen control by
 * exposing one set of members: the document collections (fields, tables, sections, headers and
 * footers, images, links), page setup, selection, and Load, Save and Append in string and binary
 * stream formats. Being IDisposable, each instance must be disposed by whoever owns it.
 */
using System;
using TXTextControl;

namespace FrameworkBO.FormattingTemplates
{
    /// <summary>
    /// A text control the templates are filled into: the server control (PrmServerTextControl) or a screen control.
    /// </summary>
    public interface ITextControl : IDisposable
    {
        Selection Selection { get; set; }
        string Text { get; set; }
        TextFieldCollection TextFields { get; }
        ImageCollection Images { get; }
        TableCollection Tables { get; }
        SectionCollection Sections { get; }
        HeaderFooterCollection HeadersAndFooters { get; }
        InputPosition InputPosition { get; set; }
        LineCollection Lines { get; }
        int Pages { get; }
        /// <summary>
        /// Pages is only a count; GetPages returns the page collection itself.
        /// </summary>
        PageCollection GetPages();
        PageSize PageSize { get; set; }
        PageMargins PageMargins { get; set; }
        MeasuringUnit PageUnit { get; set; }
        System.Drawing.Font Font { get; set; }
        DocumentLinkCollection DocumentLinks { get; }
        DocumentTargetCollection DocumentTargets { get; }
        HypertextLinkCollection HypertextLinks { get; }
        BarcodeCollection Barcodes { get; }
        TextCharCollection TextChars { get; }

        /// <summary>Indicates that only the server control has been initialized: no clipboard, toolbars or window.</summary>
        bool IsServerTextControl { get; }
        object Tag { get; set; }
        System.Drawing.Size Size { get; set; }
        ViewMode ViewMode { get; set; }
        bool Visible { get; set; }

        /// <summary>The binary format of the last binary load, null before one.</summary>
        BinaryStreamType? LoadedStreamType { get; }

        void Create();
        void Clear();
        /// <summary>
        /// The clone is itself an ITextControl and so is disposable; it needs its own Dispose apart
        /// from the original.
        /// </summary>
        ITextControl Clone();
        void Select(int start, int length);
        /// <summary>
        /// Returns an int position, the same kind of value Select takes as its start.
        /// </summary>
        int Find(string value, int start, FindOptions options);
        void Paste();
        void Paste(ClipboardFormat format);
        void Load(string data, StringStreamType type);
        void Load(string data, StringStreamType type, LoadSettings settings);
        void Load(byte[] data, BinaryStreamType type);
        void Load(byte[] data, BinaryStreamType type, LoadSettings settings);
        /// <summary>
        /// Save returns the document through an out parameter, in the same string and binary
        /// families as Load, so a round trip keeps the stream type of one family.
        /// </summary>
        void Save(out string data, StringStreamType type);
        void Save(out string data, StringStreamType type, SaveSettings settings);
        void Save(out byte[] data, BinaryStreamType type);
        void Save(out byte[] data, BinaryStreamType type, SaveSettings settings);
        /// <summary>
        /// Append adds to the current document instead of replacing it; only the binary form has no
        /// overload without AppendSettings.
        /// </summary>
        void Append(string data, StringStreamType type);
        void Append(string data, StringStreamType type, AppendSettings settings);
        void Append(byte[] data, BinaryStreamType type, AppendSettings settings);
    }
}

// Stand-in for PDFiumSharp (the PDFium renderer's .NET wrapper), whose native library can't be had here. Documents
// are read with iTextSharp: pages have their sizes in points, and rendering draws the page white with the text its
// content stream shows, line by line; pictures and vector drawing are not rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using iTextSharp.text.pdf;

namespace PDFiumSharp.Enums
{
    public enum PageOrientations { Normal, Rotated90CW, Rotated180, Rotated90CCW }
    [Flags] public enum RenderingFlags { None = 0, Annotations = 1, LcdText = 2, Grayscale = 8, Printing = 0x800 }
}

namespace PDFiumSharp
{
    public class PdfDocument : IDisposable
    {
        private readonly PdfReader reader;

        public PdfDocument(byte[] data, string password = null)
        {
            reader = password == null ? new PdfReader(data) : new PdfReader(data, System.Text.Encoding.UTF8.GetBytes(password));
            Pages = new PdfPageCollection(Enumerable.Range(1, reader.NumberOfPages).Select(n => new PdfPage(reader, n)).ToList());
        }

        public PdfPageCollection Pages { get; }
        public void Close() { reader.Close(); }
        public void Dispose() { reader.Close(); }
    }

    public class PdfPageCollection : IEnumerable<PdfPage>
    {
        private readonly List<PdfPage> pages;
        internal PdfPageCollection(List<PdfPage> pages) { this.pages = pages; }
        public int Count => pages.Count;
        public PdfPage this[int index] => pages[index];
        public IEnumerator<PdfPage> GetEnumerator() { return pages.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class PdfPage
    {
        internal PdfPage(PdfReader reader, int number)
        {
            iTextSharp.text.Rectangle size = reader.GetPageSizeWithRotation(number);
            Index = number - 1;
            Width = size.Width;
            Height = size.Height;
            Text = TXTextControl.TextFormats.PdfPageText(reader.GetPageContent(number));
        }

        public int Index { get; }

        /// <summary>Width and height in points (1/72 inch).</summary>
        public double Width { get; }
        public double Height { get; }
        internal string Text { get; }
    }

    public static class RenderingExtensionsGdiPlus
    {
        /// <summary>Draws the page onto the whole bitmap.</summary>
        public static void Render(this PdfPage page, Bitmap bitmap, Enums.PageOrientations orientation = Enums.PageOrientations.Normal, Enums.RenderingFlags flags = Enums.RenderingFlags.None)
        {
            float scale = (float)(bitmap.Width / page.Width);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (var font = new Font("Arial", 10f * scale, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                float y = 36f * scale;
                foreach (string line in page.Text.Split('\n'))
                {
                    g.DrawString(line, font, (flags & Enums.RenderingFlags.Grayscale) != 0 ? Brushes.DimGray : Brushes.Black, 36f * scale, y);
                    y += font.Height * 1.2f;
                }
            }
        }
    }
}

// Stand-in for the Foxit PDF SDK (foxit.pdf, foxit.common) and the company's Foxit.Common helpers around it
// (service base, licensing singleton, PDF-to-image factory base). Documents are read and written with iTextSharp;
// page images come from the PDFiumSharp stand-in. The licence is taken once and has no other effect.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using iTextSharp.text.pdf;

namespace foxit.common
{
    /// <summary>A long task done step by step; Continue does the next step.</summary>
    public class Progressive
    {
        public enum State { e_Error, e_ToBeContinued, e_Finished }
        private readonly Func<bool> step;
        public Progressive(Func<bool> step) { this.step = step; }
        public State Continue() { return step() ? State.e_Finished : State.e_ToBeContinued; }
    }
}

namespace foxit.pdf
{
    public class PDFDoc : IDisposable
    {
        [Flags] public enum SaveFlags { e_SaveFlagNormal = 0, e_SaveFlagIncremental = 1, e_SaveFlagNoOriginal = 2 }

        public PDFDoc(byte[] buffer) { Data = buffer; }
        public PDFDoc(string path) : this(File.ReadAllBytes(path)) { }

        internal byte[] Data { get; }
        internal PdfReader Reader { get; private set; }

        /// <summary>Opens the document, with the password where it has one.</summary>
        public void Load(byte[] password) { Reader = password == null || password.Length == 0 ? new PdfReader(Data) : new PdfReader(Data, password); }
        public int GetPageCount() { return Reader.NumberOfPages; }
        public void Dispose() { Reader?.Close(); }
    }
}

namespace Foxit.Common
{
    using foxit.common;
    using foxit.pdf;

    public abstract class FoxitServiceBase
    {
        public PDFDoc Load(byte[] byte_buffer, byte[] password = null) { var doc = new PDFDoc(byte_buffer); doc.Load(password); return doc; }
        public PDFDoc Load(string path, byte[] password = null) { var doc = new PDFDoc(path); doc.Load(password); return doc; }

        /// <summary>The document written out again (unencrypted).</summary>
        public byte[] SaveToBytes(PDFDoc doc, PDFDoc.SaveFlags saveFlags)
        {
            using (var ms = new MemoryStream())
            {
                var stamper = new PdfStamper(doc.Reader, ms);
                stamper.Close();
                return ms.ToArray();
            }
        }

        public void WaitForProgressive(Progressive progressive, string description)
        {
            Progressive.State state;
            while ((state = progressive.Continue()) == Progressive.State.e_ToBeContinued) { }
            if (state == Progressive.State.e_Error) throw new InvalidOperationException(description + " failed.");
        }

        public int GetPageCount(byte[] byte_buffer, byte[] password = null) { using (PDFDoc doc = Load(byte_buffer, password)) return doc.GetPageCount(); }
    }

    /// <summary>Sets the PDF library up once per process with the licence (serial number, key) the caller fetches.</summary>
    public abstract class FoxitSingletonBase
    {
        private readonly object gate = new object();
        protected bool IsInitialized { get; private set; }
        protected (string SerialNumber, string Key) License { get; private set; }

        public void Initialize(Func<(string, string)> getLicense)
        {
            lock (gate)
            {
                if (IsInitialized) return;
                License = getLicense();
                IsInitialized = true;
            }
        }

        public async Task InitializeAsync(Func<Task<(string, string)>> getLicense)
        {
            if (IsInitialized) return;
            (string, string) license = await getLicense().ConfigureAwait(false);
            lock (gate)
            {
                if (IsInitialized) return;
                License = license;
                IsInitialized = true;
            }
        }
    }

    /// <summary>Turns PDF pages into images.</summary>
    public abstract class PdfUtilFactoryBase
    {
        /// <summary>One page as an image at the size getScaledSize gives for the page and dpi; also returns the page count.</summary>
        public (byte[], Size, int) ConvertToImage(byte[] pdfData, int pageIndex, ImageFormat imageFormat, Func<PDFiumSharp.PdfPage, float, Size> getScaledSize, float dpi = 96f)
        {
            using (var document = new PDFiumSharp.PdfDocument(pdfData))
            {
                PDFiumSharp.PdfPage page = document.Pages[pageIndex];
                Size size = getScaledSize(page, dpi);
                return (Render(page, size, imageFormat), size, document.Pages.Count);
            }
        }

        public List<byte[]> ConvertPdfToImages(byte[] pdfData, ImageFormat imageFormat, float dpi = 96f)
        {
            var images = new List<byte[]>();
            using (var document = new PDFiumSharp.PdfDocument(pdfData))
                foreach (PDFiumSharp.PdfPage page in document.Pages)
                    images.Add(Render(page, new Size((int)(page.Width * dpi / 72), (int)(page.Height * dpi / 72)), imageFormat));
            return images;
        }

        private static byte[] Render(PDFiumSharp.PdfPage page, Size size, ImageFormat imageFormat)
        {
            using (var bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height)))
            using (var ms = new MemoryStream())
            {
                PDFiumSharp.RenderingExtensionsGdiPlus.Render(page, bitmap, PDFiumSharp.Enums.PageOrientations.Normal, PDFiumSharp.Enums.RenderingFlags.Annotations);
                bitmap.Save(ms, imageFormat);
                return ms.ToArray();
            }
        }
    }
}

namespace Foxit.PDF
{
    internal static class NamespaceMarker { }
}

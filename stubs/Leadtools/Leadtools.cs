// Stand-in for LEADTOOLS imaging (Leadtools, Leadtools.Codecs, Leadtools.ImageProcessing, Leadtools.Drawing,
// Leadtools.WinForms). Images load and save through System.Drawing (BMP, GIF, JPEG, PNG, TIFF with its pages and
// its compressions); the RasPdf formats are written as a PDF of page images with iTextSharp. The commands resize,
// flip, rotate, grey and reduce pages with GDI+. RasterSupport.SetLicense takes the licence and has no other effect.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Leadtools
{
    /// <summary>
    /// A multi-page image is a list of bitmaps plus a separate list of reported bit depths, and
    /// Page picks the entry that the other members, the commands and the codecs work on.
    /// RasterCodecs turns each loaded frame into a 32-bit ARGB copy and keeps the depth the file
    /// reported or the caller asked for. Saving first prepares each page, making it one-bit for
    /// CCITT, G3 and G4 formats or for a depth of 1, and then chooses a writer by the start of the
    /// format's name. Each command draws the current page onto a new bitmap, swaps it in through
    /// Current, and disposes the old one.
    /// </summary>
    public enum RasterImageFormat
    {
        Unknown, Bmp, BmpRle, Gif, Png, Jpeg, Jpeg411, Jpeg422, Tif, TifLzw, TifJpeg, TifJpeg411, TifJpeg422, TifCmyk, TifLzwCmyk,
        TifPackBits, TifPackBitsCmyk, TifYcc, TifLzwYcc, TifPackBitsYcc, Ccitt, CcittGroup31Dim, CcittGroup32Dim, CcittGroup4,
        RasPdf, RasPdfG31Dim, RasPdfG32Dim, RasPdfG4, RasPdfJpeg, RasPdfJpeg411, RasPdfJpeg422
    }

    [Flags] public enum RasterSizeFlags { None = 0, Resample = 1, Bicubic = 2 }

    public enum RasterGrayscaleMode { None, OrderedNormal, OrderedInverse }

    public static class RasterSupport
    {
        /// <summary>Takes the licence; nothing here depends on it.</summary>
        public static void SetLicense(Stream licenseStream, string developerKey) { }
    }

    /// <summary>A raster image of one or more pages; Page (1-based) selects the page the members work on.</summary>
    public class RasterImage : IDisposable
    {
        internal readonly List<Bitmap> Pages;
        internal readonly List<int> Depths;
        private int page = 1;

        internal RasterImage(IEnumerable<Bitmap> pages, RasterImageFormat format)
        {
            Pages = pages.ToList();
            // In this stub, pixel data is always held as 32-bit ARGB after loading or any command,
            // and the depth here is only reported. LEADTOOLS keeps the pixels at the image's real
            // depth.
            Depths = Pages.Select(p => Image.GetPixelFormatSize(p.PixelFormat)).ToList();
            OriginalFormat = format;
        }

        internal Bitmap Current { get { return Pages[page - 1]; } set { Pages[page - 1] = value; } }
        public int Page { get { return page; } set { if (value < 1 || value > Pages.Count) throw new ArgumentOutOfRangeException(nameof(value)); page = value; } }
        public int PageCount => Pages.Count;
        public int Width => Current.Width;
        public int Height => Current.Height;
        public int BitsPerPixel { get { return Depths[page - 1]; } internal set { Depths[page - 1] = value; } }
        public RasterImageFormat OriginalFormat { get; }
        public RasterGrayscaleMode GrayscaleMode { get; internal set; }
        public int XResolution { get { return (int)Math.Round(Current.HorizontalResolution); } set { Current.SetResolution(value, Current.VerticalResolution); } }
        public int YResolution { get { return (int)Math.Round(Current.VerticalResolution); } set { Current.SetResolution(Current.HorizontalResolution, value); } }

        /// <summary>A new one-page image of the current page.</summary>
        public RasterImage Clone()
        {
            var copy = new RasterImage(new[] { Copy(Current) }, OriginalFormat) { GrayscaleMode = GrayscaleMode };
            copy.Depths[0] = BitsPerPixel;
            return copy;
        }

        /// <summary>Turns the current page by a multiple of 90 degrees, clockwise.</summary>
        public void RotateViewPerspective(int angle)
        {
            switch (((angle % 360) + 360) % 360)
            {
                case 90: Current.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                case 180: Current.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                case 270: Current.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
            }
        }

        internal static Bitmap Copy(Bitmap source)
        {
            var copy = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            copy.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics g = Graphics.FromImage(copy)) g.DrawImage(source, 0, 0, source.Width, source.Height);
            return copy;
        }

        public void Dispose() { Pages.ForEach(p => p.Dispose()); }
    }
}

namespace Leadtools.Codecs
{
    public enum CodecsSavePageMode { Append, Overwrite, Replace, Insert }
    public enum CodecsLoadByteOrder { Bgr, Rgb, BgrOrGray, Gray }

    public class CodecsImageInfo
    {
        public int TotalPages { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int BitsPerPixel { get; internal set; }
        public RasterImageFormat Format { get; internal set; }
    }

    public class RasterCodecs : IDisposable
    {
        public RasterImage Load(Stream stream) { return Load(stream, 0, CodecsLoadByteOrder.BgrOrGray, 1, -1); }

        /// <summary>Loads pages firstPage..lastPage (1-based, -1: to the end).</summary>
        public RasterImage Load(Stream stream, int bitsPerPixel, CodecsLoadByteOrder order, int firstPage, int lastPage)
        {
            using (var all = Image.FromStream(stream))
            {
                RasterImageFormat format = FormatOf(all);
                int count = FrameCount(all);
                int last = lastPage < 0 ? count : Math.Min(lastPage, count);
                var pages = new List<Bitmap>();
                var depths = new List<int>();
                for (int i = firstPage; i <= last; i++)
                {
                    if (count > 1) all.SelectActiveFrame(FrameDimension.Page, i - 1);
                    pages.Add(RasterImage.Copy((Bitmap)all));
                    depths.Add(Image.GetPixelFormatSize(all.PixelFormat));
                }
                var image = new RasterImage(pages, format);
                // A requested bitsPerPixel only changes the depth that is reported, and the pixels
                // stay 32-bit ARGB. LEADTOOLS converts the loaded image to that depth.
                for (int i = 0; i < depths.Count; i++) image.Depths[i] = bitsPerPixel > 0 ? bitsPerPixel : depths[i];
                return image;
            }
        }

        public CodecsImageInfo GetInformation(Stream stream, bool totalPages)
        {
            using (var all = Image.FromStream(stream))
                return new CodecsImageInfo { TotalPages = FrameCount(all), Width = all.Width, Height = all.Height, BitsPerPixel = Image.GetPixelFormatSize(all.PixelFormat), Format = FormatOf(all) };
        }

        public void Save(RasterImage image, Stream stream, RasterImageFormat format, int bitsPerPixel)
        {
            Write(stream, Enumerable.Range(1, image.PageCount).Select(p => Prepare(image, p, bitsPerPixel, format)).ToList(), format);
        }

        /// <summary>Saves pages firstPage..lastPage of the image into the stream: Overwrite writes them alone, Append adds them
        /// after the stream's pages, Replace and Insert put them at firstSavePage (1-based).</summary>
        public void Save(RasterImage image, Stream stream, RasterImageFormat format, int bitsPerPixel, int firstPage, int lastPage, int firstSavePage, CodecsSavePageMode mode)
        {
            var pages = new List<Bitmap>();
            if (mode != CodecsSavePageMode.Overwrite && stream.Length > 0)
            {
                stream.Position = 0;
                using (RasterImage existing = Load(stream)) for (int p = 1; p <= existing.PageCount; p++) pages.Add(RasterImage.Copy(existing.Pages[p - 1]));
            }
            int last = lastPage < 0 ? image.PageCount : lastPage;
            var added = Enumerable.Range(firstPage, last - firstPage + 1).Select(p => Prepare(image, p, bitsPerPixel, format)).ToList();
            int at = Math.Max(0, Math.Min(firstSavePage - 1, pages.Count));
            if (mode == CodecsSavePageMode.Append || mode == CodecsSavePageMode.Overwrite) pages.AddRange(added);
            else
            {
                if (mode == CodecsSavePageMode.Replace) pages.RemoveRange(at, Math.Min(added.Count, pages.Count - at));
                pages.InsertRange(at, added);
            }
            stream.SetLength(0);
            Write(stream, pages, format);
        }

        private static Bitmap Prepare(RasterImage image, int page, int bitsPerPixel, RasterImageFormat format)
        {
            Bitmap source = image.Pages[page - 1];
            // Only a depth of 1 changes the saved pixels in this stub, and any other bitsPerPixel
            // is ignored. LEADTOOLS converts the page to the requested depth.
            bool bilevel = bitsPerPixel == 1 || format.ToString().StartsWith("Ccitt") || format.ToString().Contains("G3") || format.ToString().EndsWith("G4") || format.ToString().Contains("G31") || format.ToString().Contains("G32");
            return bilevel ? Leadtools.ImageProcessing.ColorResolutionCommand.ToBilevel(source) : RasterImage.Copy(source);
        }

        private static void Write(Stream stream, List<Bitmap> pages, RasterImageFormat format)
        {
            string name = format.ToString();
            // The CCITT RasPdf formats embed their one-bit pages as PNG images here, not with
            // CCITT compression. The Jpeg411 and Jpeg422 variants are written as plain JPEG, with
            // no chosen subsampling.
            if (name.StartsWith("RasPdf")) { WritePdf(stream, pages, name.Contains("Jpeg") ? ImageFormat.Jpeg : ImageFormat.Png); return; }
            if (name.StartsWith("Tif") || name.StartsWith("Ccitt")) { WriteTiff(stream, pages, name); return; }
            // Jpeg411 and Jpeg422 files are also saved as plain JPEG, without the subsampling
            // their names select. Multi-page input to these single-image formats keeps only the
            // first page.
            ImageFormat single = name.StartsWith("Jpeg") ? ImageFormat.Jpeg : name.StartsWith("Png") ? ImageFormat.Png : name.StartsWith("Gif") ? ImageFormat.Gif : ImageFormat.Bmp;
            pages[0].Save(stream, single);
        }

        private static void WriteTiff(Stream stream, List<Bitmap> pages, string name)
        {
            EncoderValue compression = name == "CcittGroup4" ? EncoderValue.CompressionCCITT4 : name.StartsWith("Ccitt") ? EncoderValue.CompressionCCITT3 : name.Contains("Lzw") ? EncoderValue.CompressionLZW : name.Contains("PackBits") ? EncoderValue.CompressionRle : EncoderValue.CompressionNone;
            try
            {
                var buffer = new MemoryStream();
                WriteTiffGdi(buffer, pages, compression);
                buffer.WriteTo(stream);
            }
            catch (Exception ex) when (ex is NotImplementedException || ex is ExternalException)
            {
                // GDI+ without multi-page TIFF encoding (libgdiplus): written uncompressed instead.
                WriteTiffPlain(stream, pages);
            }
        }

        private static void WriteTiffGdi(Stream stream, List<Bitmap> pages, EncoderValue compression)
        {
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Tiff.Guid);
            var parameters = new EncoderParameters(2);
            parameters.Param[0] = new EncoderParameter(Encoder.Compression, (long)compression);
            parameters.Param[1] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
            Bitmap first = pages[0];
            first.Save(stream, codec, parameters);
            var next = new EncoderParameters(1);
            next.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
            foreach (Bitmap page in pages.Skip(1)) first.SaveAdd(page, next);
            var flush = new EncoderParameters(1);
            flush.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
            first.SaveAdd(flush);
        }

        /// <summary>A multi-page baseline TIFF, uncompressed: 1-bit pages as bilevel (1 = white), others as 24-bit RGB.</summary>
        private static void WriteTiffPlain(Stream stream, List<Bitmap> pages)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
            long nextPointer = ms.Position;
            w.Write(0u);
            foreach (Bitmap page in pages)
            {
                bool bilevel = page.PixelFormat == PixelFormat.Format1bppIndexed;
                PixelFormat format = bilevel ? PixelFormat.Format1bppIndexed : PixelFormat.Format24bppRgb;
                int rowBytes = bilevel ? (page.Width + 7) / 8 : page.Width * 3;
                BitmapData data = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.ReadOnly, format);
                long dataOffset = ms.Position;
                var row = new byte[data.Stride];
                for (int y = 0; y < page.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                    if (!bilevel) for (int x = 0; x < page.Width; x++) { byte b = row[x * 3]; row[x * 3] = row[x * 3 + 2]; row[x * 3 + 2] = b; }
                    w.Write(row, 0, rowBytes);
                }
                page.UnlockBits(data);
                if (ms.Position % 2 == 1) w.Write((byte)0);
                long bitsOffset = ms.Position;
                w.Write((ushort)8); w.Write((ushort)8); w.Write((ushort)8);
                long resOffset = ms.Position;
                w.Write((uint)Math.Max(1, page.HorizontalResolution)); w.Write(1u); w.Write((uint)Math.Max(1, page.VerticalResolution)); w.Write(1u);
                long ifd = ms.Position;
                ms.Position = nextPointer; w.Write((uint)ifd); ms.Position = ifd;
                var entries = new List<(ushort Tag, ushort Type, uint Count, uint Value)>
                {
                    (256, 4, 1, (uint)page.Width), (257, 4, 1, (uint)page.Height),
                    bilevel ? ((ushort)258, (ushort)3, 1u, 1u) : ((ushort)258, (ushort)3, 3u, (uint)bitsOffset),
                    (259, 3, 1, 1), (262, 3, 1, bilevel ? 1u : 2u), (273, 4, 1, (uint)dataOffset), (277, 3, 1, bilevel ? 1u : 3u),
                    (278, 4, 1, (uint)page.Height), (279, 4, 1, (uint)(rowBytes * page.Height)), (282, 5, 1, (uint)resOffset), (283, 5, 1, (uint)resOffset + 8), (296, 3, 1, 2)
                };
                w.Write((ushort)entries.Count);
                foreach (var e in entries) { w.Write(e.Tag); w.Write(e.Type); w.Write(e.Count); w.Write(e.Value); }
                nextPointer = ms.Position;
                w.Write(0u);
            }
            w.Flush();
            ms.WriteTo(stream);
        }

        private static void WritePdf(Stream stream, List<Bitmap> pages, ImageFormat imageFormat)
        {
            var doc = new iTextSharp.text.Document();
            var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
            writer.CloseStream = false;
            foreach (Bitmap page in pages)
            {
                float w = page.Width * 72f / page.HorizontalResolution, h = page.Height * 72f / page.VerticalResolution;
                doc.SetPageSize(new iTextSharp.text.Rectangle(w, h));
                doc.SetMargins(0, 0, 0, 0);
                if (!doc.IsOpen()) doc.Open(); else doc.NewPage();
                using (var ms = new MemoryStream())
                {
                    page.Save(ms, imageFormat);
                    var img = iTextSharp.text.Image.GetInstance(ms.ToArray());
                    img.ScaleAbsolute(w, h);
                    img.SetAbsolutePosition(0, 0);
                    doc.Add(img);
                }
            }
            doc.Close();
        }

        private static int FrameCount(Image image)
        {
            return image.FrameDimensionsList.Contains(FrameDimension.Page.Guid) ? image.GetFrameCount(FrameDimension.Page) : 1;
        }

        private static RasterImageFormat FormatOf(Image image)
        {
            Guid f = image.RawFormat.Guid;
            if (f == ImageFormat.Jpeg.Guid) return RasterImageFormat.Jpeg;
            if (f == ImageFormat.Png.Guid) return RasterImageFormat.Png;
            if (f == ImageFormat.Gif.Guid) return RasterImageFormat.Gif;
            if (f == ImageFormat.Bmp.Guid || f == ImageFormat.MemoryBmp.Guid) return RasterImageFormat.Bmp;
            if (f == ImageFormat.Tiff.Guid)
            {
                int compression = image.PropertyIdList.Contains(0x0103) ? BitConverter.ToUInt16(image.GetPropertyItem(0x0103).Value, 0) : 1;
                return compression == 3 ? RasterImageFormat.CcittGroup31Dim : compression == 4 ? RasterImageFormat.CcittGroup4 : compression == 2 ? RasterImageFormat.Ccitt
                    : compression == 5 ? RasterImageFormat.TifLzw : compression == 32773 ? RasterImageFormat.TifPackBits : compression == 7 ? RasterImageFormat.TifJpeg : RasterImageFormat.Tif;
            }
            return RasterImageFormat.Unknown;
        }

        public void Dispose() { }
    }
}

namespace Leadtools.ImageProcessing
{
    public enum ColorResolutionCommandPaletteFlags { None, Fixed, Optimized }

    public class SizeCommand
    {
        public SizeCommand(int width, int height, RasterSizeFlags flags) { Width = width; Height = height; Flags = flags; }
        public int Width { get; set; }
        public int Height { get; set; }
        public RasterSizeFlags Flags { get; set; }

        /// <summary>Resizes the image's current page.</summary>
        public void Run(RasterImage image)
        {
            Bitmap source = image.Current;
            var resized = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
            resized.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = (Flags & RasterSizeFlags.Bicubic) != 0 ? InterpolationMode.HighQualityBicubic : (Flags & RasterSizeFlags.Resample) != 0 ? InterpolationMode.HighQualityBilinear : InterpolationMode.NearestNeighbor;
                g.DrawImage(source, 0, 0, Width, Height);
            }
            image.Current = resized;
            source.Dispose();
        }
    }

    public class FlipCommand
    {
        /// <summary>True mirrors the image left to right, false turns it upside down.</summary>
        public FlipCommand(bool horizontal) { Horizontal = horizontal; }
        public bool Horizontal { get; set; }

        /// <summary>Draws the page mirrored onto a new bitmap: Mono's GDI+ leaves a drawn bitmap as it is for a flip without a turn.</summary>
        public void Run(RasterImage image)
        {
            Bitmap source = image.Current;
            int w = source.Width, h = source.Height;
            var flipped = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            flipped.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics g = Graphics.FromImage(flipped))
            {
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(source, Horizontal ? new[] { new Point(w, 0), new Point(0, 0), new Point(w, h) } : new[] { new Point(0, h), new Point(w, h), new Point(0, 0) });
            }
            image.Current = flipped;
            source.Dispose();
        }
    }

    public class RotateCommand
    {
        /// <summary>Clockwise, in hundredths of a degree.</summary>
        public int Angle { get; set; }

        public void Run(RasterImage image)
        {
            Bitmap source = image.Current;
            double radians = Angle / 100.0 * Math.PI / 180.0;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            int w = (int)Math.Round(source.Width * cos + source.Height * sin), h = (int)Math.Round(source.Width * sin + source.Height * cos);
            var rotated = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            rotated.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics g = Graphics.FromImage(rotated))
            {
                g.Clear(Color.White);
                g.TranslateTransform(w / 2f, h / 2f);
                g.RotateTransform(Angle / 100f);
                g.DrawImage(source, -source.Width / 2f, -source.Height / 2f, source.Width, source.Height);
            }
            image.Current = rotated;
            source.Dispose();
        }
    }

    public class GrayscaleCommand
    {
        public GrayscaleCommand(int bitsPerPixel) { BitsPerPixel = bitsPerPixel; }
        public int BitsPerPixel { get; set; }

        /// <summary>Turns the current page to grey (luminance).</summary>
        public void Run(RasterImage image)
        {
            Bitmap source = image.Current;
            var grey = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            grey.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            var matrix = new ColorMatrix(new[] { new[] { .299f, .299f, .299f, 0, 0 }, new[] { .587f, .587f, .587f, 0, 0 }, new[] { .114f, .114f, .114f, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 } });
            using (var attributes = new ImageAttributes())
            using (Graphics g = Graphics.FromImage(grey))
            {
                attributes.SetColorMatrix(matrix);
                g.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }
            image.Current = grey;
            // The new bitmap is still 32-bit ARGB, and only the reported depth and grey mode
            // change. LEADTOOLS turns the image into a real grey image of that depth.
            image.BitsPerPixel = BitsPerPixel;
            image.GrayscaleMode = RasterGrayscaleMode.OrderedNormal;
            source.Dispose();
        }
    }

    public class ColorResolutionCommand
    {
        public int BitsPerPixel { get; set; } = 24;
        public ColorResolutionCommandPaletteFlags PaletteFlags { get; set; }

        /// <summary>Sets the current page's colour depth; at 1 bit the page becomes black and white.</summary>
        public void Run(RasterImage image)
        {
            if (BitsPerPixel == 1)
            {
                Bitmap source = image.Current;
                image.Current = ToBilevel(source);
                source.Dispose();
            }
            // At depths other than 1 the pixels are left as they are and only the reported depth
            // changes. PaletteFlags is never read, whereas LEADTOOLS converts the image and builds
            // its palette.
            image.BitsPerPixel = BitsPerPixel;
        }

        /// <summary>A 1-bit copy of the bitmap: pixels darker than mid-grey are black.</summary>
        internal static Bitmap ToBilevel(Bitmap source)
        {
            using (Bitmap argb = RasterImage.Copy(source))
            {
                var bilevel = new Bitmap(argb.Width, argb.Height, PixelFormat.Format1bppIndexed);
                bilevel.SetResolution(source.HorizontalResolution, source.VerticalResolution);
                BitmapData src = argb.LockBits(new Rectangle(0, 0, argb.Width, argb.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData dst = bilevel.LockBits(new Rectangle(0, 0, argb.Width, argb.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
                var row = new byte[src.Stride];
                var bits = new byte[dst.Stride];
                for (int y = 0; y < argb.Height; y++)
                {
                    Marshal.Copy(src.Scan0 + y * src.Stride, row, 0, src.Stride);
                    Array.Clear(bits, 0, bits.Length);
                    for (int x = 0; x < argb.Width; x++)
                    {
                        int lum = (row[x * 4 + 2] * 299 + row[x * 4 + 1] * 587 + row[x * 4] * 114) / 1000;
                        if (row[x * 4 + 3] < 128 || lum >= 128) bits[x >> 3] |= (byte)(0x80 >> (x & 7));
                    }
                    Marshal.Copy(bits, 0, dst.Scan0 + y * dst.Stride, dst.Stride);
                }
                argb.UnlockBits(src);
                bilevel.UnlockBits(dst);
                return bilevel;
            }
        }
    }
}

namespace Leadtools.Drawing
{
    [Flags] public enum RasterPaintDisplayModeFlags { None = 0, Resample = 1, Bicubic = 2, ScaleToGray = 4 }

    public struct RasterPaintProperties
    {
        /// <summary>The raster operation that copies the source as it is.</summary>
        public const int SourceCopy = 0x00CC0020;
        public int RasterOperation { get; set; }
        public RasterPaintDisplayModeFlags PaintDisplayMode { get; set; }
    }
}

namespace Leadtools.WinForms
{
    /// <summary>Holds the image and how it is painted; nothing is shown here.</summary>
    public class RasterImageViewer : System.IDisposable
    {
        public RasterImage Image { get; set; }
        public Leadtools.Drawing.RasterPaintProperties PaintProperties { get; set; }

        public void Dispose() { }
    }
}

/*
 * Counts the pages in a document from its raw bytes and MIME type. A static dictionary, matched
 * without regard to case, maps each supported MIME type to a counting function; GetPageCount looks
 * the type up and calls that function, and IsSupported checks the same dictionary. PDF pages come
 * from iTextSharp's PdfReader, TIFF pages from the System.Drawing page frame count and GIF frames
 * from the time frame count, while JPEG, PNG and BMP always count as one. When the PDF, TIFF or
 * GIF counter fails to parse, it returns 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using iTextSharp.text.pdf;

namespace cyviRix.FrameworkBO.Util
{
    /// <inheritdoc />
    /// <summary>
    /// Provides a centralized component for the determination of total document
    /// page count, requiring only a MIME type and the serialized file
    /// bytes of a document in order to determine the correct size.
    /// </summary>
    public class DocumentPageCounter : IDocumentPageCounter
    {
        /// <summary>
        /// <see cref="IDocumentPageCounter.IsSupported"/>
        /// </summary>
        public bool IsSupported(string mimeType)
        {
            // Null and blank types are rejected before the lookup, because a dictionary lookup
            // with a null key throws ArgumentNullException.
            return (! string.IsNullOrWhiteSpace(mimeType))
                   && SupportedMimeTypes.ContainsKey(mimeType);
        }

        /// <summary>
        /// <see cref="IDocumentPageCounter.GetPageCount(byte[], string, bool)"/>
        /// </summary>
        public int GetPageCount(byte[] content, string mimeType, bool throwIfUnknownMimeType = true)
        {
            // A zero-length array is not rejected here; it reaches the counting function, which
            // gives 0 for PDF, TIFF and GIF and 1 for the single-image formats.
            if (string.IsNullOrWhiteSpace(mimeType) || content == null)
            {
                throw new ArgumentException("Both MIME type and file path must be provided.");
            }

            // The lookup ignores case, so "IMAGE/PNG" finds the PNG counter. A 0 from a counter
            // means the bytes could not be parsed, not that the type is unknown.
            if (SupportedMimeTypes.TryGetValue(mimeType, out var calcFunc))
            {
                return calcFunc(content);
            }

            // With throwIfUnknownMimeType false, an unsupported type returns 0, the same value a
            // failed parse gives, so callers cannot tell the two apart from the result.
            if (! throwIfUnknownMimeType)
            {
                return 0;
            }

            throw new NotSupportedException("Unsupported MIME type: " + mimeType);
        }

        /// <summary>
        /// TIFF and JPEG each have two spellings, and both spellings map to the same counter.
        /// </summary>
        private static readonly Dictionary<string, Func<byte[], int>> SupportedMimeTypes =
            new Dictionary<string, Func<byte[], int>>(StringComparer.OrdinalIgnoreCase)
            {
                {"application/pdf", GetPdfPageCount},
                {"image/tif", GetTiffPageCount},
                {"image/tiff", GetTiffPageCount},
                {"image/jpeg", GetJpegPageCount},
                {"image/jpg", GetJpegPageCount},
                {"image/gif", GetGifPageCount},
                {"image/png", GetPngPageCount},
                {"image/bmp", GetBmpPageCount}
            };

        private static int GetPdfPageCount(byte[] content)
        {
            try
            {
                // The reader is disposed once the count is read. Any parse error, including empty
                // or corrupt bytes, falls to the catch and yields 0.
                using (var reader = new PdfReader(content))
                {
                    return reader.NumberOfPages;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static int GetTiffPageCount(byte[] content)
        {
            try
            {
                // The nested using blocks keep the stream open for as long as the Image is used,
                // and they dispose both when the count has been read.
                using (var stream = new MemoryStream(content))
                using (var image = Image.FromStream(stream))
                {
                    // The page dimension counts the pages of a multi-page TIFF; a single-page file
                    // gives 1.
                    var dimension = FrameDimension.Page;
                    return image.GetFrameCount(dimension);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int GetGifPageCount(byte[] content)
        {
            try
            {
                using (var stream = new MemoryStream(content))
                using (var image = Image.FromStream(stream))
                {
                    // GIF frames are counted along the time dimension, so an animated GIF with 10
                    // frames reports 10 pages.
                    return image.GetFrameCount(FrameDimension.Time);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static int GetJpegPageCount(byte[] content)
        {
            // The content is never read, so even invalid bytes count as one page.
            return 1;
        }

        private static int GetPngPageCount(byte[] content)
        {
            return 1;
        }

        private static int GetBmpPageCount(byte[] content)
        {
            return 1;
        }
    }
}

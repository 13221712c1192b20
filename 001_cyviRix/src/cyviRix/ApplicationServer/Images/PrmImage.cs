/*
 * Wraps LEADTOOLS raster codecs to load image bytes and export pages, resized copies and
 * thumbnails in a chosen format. It works in one of two modes, picked by the last SetImage call.
 * With a single buffer, rasterImage holds every page and images is null. With an array of per-page
 * buffers, images keeps the raw pages and rasterImage holds only the page loaded last. GetImage
 * and GetRasterImage branch on whether images is null, and ImageFormat maps the loaded image's
 * original format to ImageFormats and caches it until the next SetImage. PrmImageProperties is a
 * separate serializable holder for format, output type, bit depth and resolutions.
 */
using System;
using System.IO;
using System.Linq;

using Leadtools;
using Leadtools.Codecs;
using ApplicationServer.Interfaces;
using Leadtools.ImageProcessing;

namespace cyviRix.ApplicationServer.Images
{
    public class PrmImage : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Size of the square box that thumbnails are scaled to fit inside, keeping the aspect
        /// ratio.
        /// </summary>
        private const int thumbnailPixels = 96;
        /// <summary>
        /// Supplied by the caller and used for every load and save; Dispose does not release it.
        /// </summary>
        protected RasterCodecs rasterCodecs;
        /// <summary>
        /// In single-buffer mode this image holds all pages. In array mode it holds only the page
        /// loaded last, and it is replaced (the previous one disposed) on each SetImage call and on
        /// each array-mode GetRasterImage call.
        /// </summary>
        protected RasterImage rasterImage;

        protected RasterImageFormat originalRasterImageFormat;
        /// <summary>
        /// 1-based page number.
        /// </summary>
        protected int page;
        protected int pageCount;
        /// <summary>
        /// Total byte count of the source buffers, not the size of the decoded image.
        /// </summary>
        protected int length;
        /// <summary>
        /// Per-page encoded buffers, non-null only in array mode; GetImage returns these buffers
        /// without re-encoding.
        /// </summary>
        protected Byte[][] images;
        /// <summary>
        /// Cached result of ImageFormat, where Unknown means not yet computed; each SetImage resets
        /// it to Unknown.
        /// </summary>
        protected ImageFormats imageFormat = ImageFormats.Unknown;

        #endregion

        #region Public Members

        public PrmImage(RasterCodecs rasterCodecs)
        {
            this.rasterCodecs = rasterCodecs;
        }

        public void SetImage(Byte[] image)
        {
            // Releases the image from any earlier call before loading the new one.
            if (rasterImage != null)
            {
                rasterImage.Dispose();
            }
            length = image.Length;
            rasterImage = LoadImage(image);
            // Page count and current page come from the decoded image itself, so a multipage file
            // in one buffer keeps all its pages.
            pageCount = rasterImage.PageCount;
            page = rasterImage.Page;
            // Clearing images switches GetImage and GetRasterImage to the single-buffer path.
            images = null;
            imageFormat = ImageFormats.Unknown;
        }

        //a set of images that constitute a multipage image
        public void SetImage(Byte[][] images)
        {
            // The caller's array is stored by reference, so later changes to it are seen by
            // GetImage. An empty array fails at images[0] below with IndexOutOfRangeException,
            // after the counts have already been overwritten.
            this.images = images;
            pageCount = images.Length;
            page = 1;
            length = 0;
            // Example: pages of 10, 20 and 30 bytes give a length of 60.
            for (int i = 0; i < images.Length; i++)
            {
                length += images[i].Length;
            }
            if (rasterImage != null)
            {
                rasterImage.Dispose();
            }
            // Only the first page is decoded now; other pages are decoded on demand by
            // GetRasterImage.
            rasterImage = LoadImage(images[page - 1]);
            imageFormat = ImageFormats.Unknown;
        }

        public void SetImage(int page, Byte[] image)
        {
            // A page above 1 needs an existing array from SetImage(Byte[][]) to write into. Page 1
            // with no array starts a one-page array, which also moves an object that was in
            // single-buffer mode into array mode.
            if (page > 1 && images == null)
            {
                throw new ApplicationException("The images array wasn't initialized and trying to set a page > 1");
            }
            if (images == null)
            {
                images = new Byte[1][];
                pageCount = 1;
            }
            // The array is never grown and pageCount is not changed here, so a page beyond the
            // array length, or below 1, throws IndexOutOfRangeException.
            images[page - 1] = image;
            this.page = page;
            length = 0;
            // Example: with pages of 10, 20 and 30 bytes, replacing page 2 with a 25-byte buffer
            // gives a length of 65.
            for (int i = 0; i < images.Length; i++)
            {
                length += images[i].Length;
            }
            if (rasterImage != null)
            {
                rasterImage.Dispose();
            }
            rasterImage = LoadImage(image);
            imageFormat = ImageFormats.Unknown;
        }

        public byte[] GetImage(int page)
        {
            // Only the upper bound is checked, so page 0 or a negative page is not rejected here.
            if (page > pageCount)
            {
                throw new ApplicationException("The requested page must be between 1 and " + pageCount.ToString());
            }
            if (images != null)
            {
                // Returns the stored buffer itself in its original encoding, not a copy.
                return images[page-1];
            }
            // Changing Page here also changes the page the shared rasterImage reports afterwards.
            rasterImage.Page = page;
            using (MemoryStream ms = new MemoryStream())
            {
                // Saves just this one page (first and last page both equal page) in the image's
                // original format and bit depth, overwriting into a fresh stream.
                rasterCodecs.Save(rasterImage, ms, rasterImage.OriginalFormat, rasterImage.BitsPerPixel, page, page, 1, CodecsSavePageMode.Overwrite);
                return ms.ToArray();
            }
        }

        public RasterImage GetRasterImage(int page)
        {
            if (page > pageCount)
            {
                throw new ApplicationException("The requested page must be between 1 and " + pageCount.ToString());
            }
            if (images != null)
            {
                // In array mode the requested page is decoded again on every call, and it replaces
                // the image that the RasterImage property exposes.
                if (rasterImage != null)
                {
                    rasterImage.Dispose();
                }

                rasterImage = LoadImage(this.images[page-1]);
                // The caller owns the returned clone and must dispose it; this object keeps its
                // own image.
                return rasterImage.Clone();
            }
            rasterImage.Page = page;
            return rasterImage.Clone();
        }

        public byte[] GetImage(int page, ImageFormats imageFormat, int width, int height)
        {
            using (var image = GetRasterImage(page))
            {
                // Scaling happens only when both sizes are non-zero; otherwise the page is saved
                // at its current size.
                if (width != 0 && height != 0) //scale to specified values
                {
                    // Taking the smaller ratio makes the result fit inside the box. Example: a
                    // 400x200 page into 96x96 gives min(0.48, 0.24) = 0.24 and becomes 96x48. A
                    // 48x48 page gives a ratio of 2 and is enlarged to 96x96.
                    var scalePercent = Math.Min(height/(double) image.Height, width/(double) image.Width); //maintain aspect ratio
                    var newWidth = Convert.ToInt32(image.Width*scalePercent);
                    var newHeight = Convert.ToInt32(image.Height*scalePercent);
                    SizeCommand sizeCommand = new SizeCommand(newWidth, newHeight, RasterSizeFlags.None);
                    sizeCommand.Run(image);
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    // ImageFormats values without a case in ConvertImageFormat are saved as JPEG.
                    var format = PrmImage.ConvertImageFormat(imageFormat);
                    rasterCodecs.Save(image, ms, format, 0);
                    return ms.ToArray();
                }
            }
        }

        public byte[] GetThumbnail(int page)
        {
            // Always a JPEG that fits 96x96.
            return GetImage(page, ImageFormats.Jpeg, thumbnailPixels, thumbnailPixels);
        }

        public static RasterImageFormat ConvertImageFormat(ImageFormats imageFormat)
        {
            // JPEG is the fallback for Unknown, Undefined and any value not listed below.
            var format = RasterImageFormat.Jpeg;
            switch (imageFormat)
            {
                case ImageFormats.Bmp:
                    format = RasterImageFormat.Bmp;
                    break;
                case ImageFormats.Gif:
                    format = RasterImageFormat.Gif;
                    break;
                case ImageFormats.Jpeg:
                    format = RasterImageFormat.Jpeg;
                    break;
                case ImageFormats.Pdf:
                    format = RasterImageFormat.RasPdf;
                    break;
                case ImageFormats.Png:
                    format = RasterImageFormat.Png;
                    break;
                case ImageFormats.Tif:
                    // Tif is always written with LZW compression, and TifG4 as CCITT Group 4.
                    format = RasterImageFormat.TifLzw;
                    break;
                case ImageFormats.TifG4:
                    format = RasterImageFormat.CcittGroup4;
                    break;
            }
            return format;
        }

        public static bool SupportsNativeMultiPage(ImageFormats imageFormat)
        {
            // Only Pdf, Tif and TifG4 report true; every other format returns false.
            switch (imageFormat)
            {
                case ImageFormats.Pdf:
                case ImageFormats.Tif:
                case ImageFormats.TifG4:
                    return true;
                default:
                    return false;
            }
        }

        protected RasterImage LoadImage(byte[] image)
        {
            // The stream is disposed once Load returns, so the buffer is read while this call
            // runs.
            using (MemoryStream ms = new MemoryStream(image))
            {
                return rasterCodecs.Load(ms);
            }
        }

        #endregion

        #region Properties

        public ImageFormats ImageFormat
        {
            get
            {
                // Needs an image from a prior SetImage call; before that, rasterImage is null and
                // this throws. In array mode the cached value reflects the page decoded by the
                // last SetImage, even if GetRasterImage has loaded another page since.
                if (imageFormat == ImageFormats.Unknown)
                {
                    this.originalRasterImageFormat = rasterImage.OriginalFormat;
                    // Each named format and each numeric cast in a group maps to the same
                    // ImageFormats family.
                    switch (rasterImage.OriginalFormat)
                    {
                        case RasterImageFormat.Jpeg:
                        case RasterImageFormat.Jpeg411:
                        case RasterImageFormat.Jpeg422:
                        case (RasterImageFormat)98:
                        case (RasterImageFormat)101:
                        case (RasterImageFormat)171:
                        case (RasterImageFormat)172:
                        case (RasterImageFormat)173:
                        case (RasterImageFormat)182:
                            imageFormat = ImageFormats.Jpeg;
                            break;
                        case RasterImageFormat.Gif:
                            imageFormat = ImageFormats.Gif;
                            break;
                        case RasterImageFormat.Png:
                        case (RasterImageFormat)321:
                            imageFormat = ImageFormats.Png;
                            break;
                        case RasterImageFormat.RasPdf:
                        case RasterImageFormat.RasPdfG31Dim:
                        case RasterImageFormat.RasPdfG32Dim:
                        case RasterImageFormat.RasPdfG4:
                        case RasterImageFormat.RasPdfJpeg:
                        case RasterImageFormat.RasPdfJpeg422:
                        case RasterImageFormat.RasPdfJpeg411:
                        case (RasterImageFormat)179:
                        case (RasterImageFormat)188:
                        case (RasterImageFormat)333:
                        case (RasterImageFormat)334:
                            imageFormat = ImageFormats.Pdf;
                            break;
                        case RasterImageFormat.Bmp:
                        case RasterImageFormat.BmpRle:
                            imageFormat = ImageFormats.Bmp;
                            break;
                        case RasterImageFormat.Tif:
                        case RasterImageFormat.TifJpeg:
                        case RasterImageFormat.TifLzw:
                        case RasterImageFormat.TifJpeg411:
                        case RasterImageFormat.TifJpeg422:
                        case RasterImageFormat.TifCmyk:
                        case RasterImageFormat.TifLzwCmyk:
                        case RasterImageFormat.TifPackBits:
                        case RasterImageFormat.TifPackBitsCmyk:
                        case RasterImageFormat.TifYcc:
                        case RasterImageFormat.TifLzwYcc:
                        case RasterImageFormat.TifPackBitsYcc:
                        case (RasterImageFormat)138:
                        case (RasterImageFormat)139:
                        case (RasterImageFormat)140:
                        case (RasterImageFormat)141:
                        case (RasterImageFormat)155:
                        case (RasterImageFormat)166:
                        case (RasterImageFormat)167:
                        case (RasterImageFormat)175:
                        case (RasterImageFormat)177:
                        case (RasterImageFormat)180:
                        case (RasterImageFormat)186:
                        case (RasterImageFormat)187:
                        case (RasterImageFormat)189:
                        case (RasterImageFormat)269:
                        case (RasterImageFormat)270:
                        case (RasterImageFormat)271:
                        case (RasterImageFormat)272:
                        case (RasterImageFormat)273:
                        case (RasterImageFormat)274:
                        case (RasterImageFormat)275:
                        case (RasterImageFormat)276:
                        case (RasterImageFormat)315:
                            imageFormat = ImageFormats.Tif;
                            break;
                        case RasterImageFormat.Ccitt:
                        case RasterImageFormat.CcittGroup31Dim:
                        case RasterImageFormat.CcittGroup32Dim:
                        case RasterImageFormat.CcittGroup4:
                            imageFormat = ImageFormats.TifG4;
                            break;
                        default:
                            // Undefined is different from Unknown, so an unrecognised format is
                            // also cached and not mapped again.
                            imageFormat = ImageFormats.Undefined;
                            break;
                    }
                }
                return imageFormat;
            }
        }

        public int PageCount
        {
            get
            {
                // The decoded page count in single-buffer mode, or the array length in array mode.
                return pageCount;
            }
        }

        public Byte[] Thumbnail
        {
            get
            {
                // Each read re-renders page 1 as a new JPEG; nothing is cached.
                return GetThumbnail(1);
            }
        }

        public int Length
        {
            get { return this.length; }

        }
        public RasterImage RasterImage
        {
            get
            {
                // Returns the live instance, not a clone. The next SetImage, an array-mode
                // GetRasterImage call or Dispose disposes it.
                return rasterImage;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Only the current raster image is released; the codecs object stays the caller's.
            if (rasterImage != null)
            {
                rasterImage.Dispose();
            }
        }

        #endregion
    }

    #region IPrmImageProperties Members

    /// <summary>
    /// PRM's object for the Plugin Framework to communicate and store information between the different layers of application.
    /// This object is basically a data holder for different image properties.
    /// </summary>
    [Serializable]
    public class PrmImageProperties : IPrmImageProperties
    {
        #region Private Members

        protected ImageFormats imageFormat;

        protected ImageOutputTypes outputType;

        protected int bitsPerPixel;

        protected int horizontalResolution;

        protected int verticalResolution;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Creates new instance of PrmImageProperties class.
        /// </summary>
        public PrmImageProperties() { }

        /// <summary>
        /// Creates new instance of PrmImageProperties class.
        /// </summary>
        /// <param name="imageFormat">ImageFormats</param>
        /// <param name="bitsPerPixel">int bitsPerPixel</param>
        /// <param name="outputType">ImageOutputTypes</param>
        /// <param name="horizontalResolution">int horizontalResolution</param>
        /// <param name="verticalResolution">int verticalResolution</param>
        public PrmImageProperties(ImageFormats imageFormat, int bitsPerPixel, ImageOutputTypes outputType, int horizontalResolution, int verticalResolution)
        {
            this.imageFormat = imageFormat;
            this.bitsPerPixel = bitsPerPixel;
            this.outputType = outputType;
            this.horizontalResolution = horizontalResolution;
            this.verticalResolution = verticalResolution;
        }
        #endregion

        #region Public Properties

        public ImageFormats ImageFormat
        {
            get
            {
                return imageFormat;
            }
            set
            {
                imageFormat = value;
            }
        }
        
        public int BitsPerPixel
        {
            get
            {
                return bitsPerPixel;
            }
            set
            {
                bitsPerPixel = value;
            }
        }

        public ImageOutputTypes OutputType
        {
            get
            {
                return outputType;
            }
            set
            {
                outputType = value;
            }
        }

        public int HorizontalResolution
        {
            get
            {
                return horizontalResolution;
            }
            set
            {
                horizontalResolution = value;
            }
        }

        public int VerticalResolution
        {
            get
            {
                return verticalResolution;
            }
            set
            {
                verticalResolution = value;
            }
        }

        #endregion

    }
    #endregion
}

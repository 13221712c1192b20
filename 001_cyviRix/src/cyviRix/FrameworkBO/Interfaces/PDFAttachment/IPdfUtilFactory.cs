using Neo.Core;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using PDFiumSharp;

namespace cyviRix.FrameworkBO.Interfaces.PDFAttachment
{
    /// <summary>
    /// This interface and the dependencies that come along with it
    /// is license specific code for the Foxit PDF library.
    /// </summary>
    public interface IPdfUtilFactory
    {
        /// <summary>
        /// The overloads without an object context have to find their configuration some other way.
        /// </summary>
        Task<IPdfUtil> CreateAsync();
        Task<IPdfUtil> CreateAsync(ObjectContext objectContext);
        IPdfUtil Create();
        /// <summary>
        /// The synchronous versions of CreateAsync.
        /// </summary>
        IPdfUtil Create(ObjectContext objectContext);
        
        /// <summary>
        /// Converts PDF data to an image format.
        /// </summary>
        /// <param name="pdfData">The PDF data as a byte array.</param>
        /// <param name="imageFormat">The desired image format for the output image.</param>
        /// <param name="getScaledSize">Function to use to determine the output image size.</param>
        /// <param name="dpi">the dots per inch resolution measurement (width), in pixels of the image</param>
        (byte[], Size, int) ConvertToImage(byte[] pdfData,
            int pageIndex,
            ImageFormat imageFormat,
            System.Func<PdfPage, float, Size> getScaledSize,
            float dpi = 96f);
        
        /// <summary>
        /// Converts PDF data to collection of images in bytes.
        /// </summary>
        /// <param name="pdfData">The PDF data as a byte array.</param>
        /// <param name="imageFormat">The desired image format for the output image.</param>
        List<byte[]> ConvertPdfToImages(byte[] pdfData, ImageFormat imageFormat, float dpi = 96f);
    }
}

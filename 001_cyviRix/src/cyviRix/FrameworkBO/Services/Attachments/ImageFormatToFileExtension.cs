/*
 * Maps System.Drawing image formats and image MIME types to file extensions without a period,
 * covering the same five image kinds through two separate lookups.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace cyviRix.FrameworkBO.Services.Attachments;

public static class ImageFormatToFileExtension
{
    private static readonly Dictionary<string, string>
        MimeTypeToExtension = new Dictionary<string, string>{{"image/png", "png"}, {"image/jpeg", "jpg"}, {"image/bmp", "bmp"}, {"image/gif", "gif"}, {"image/tiff", "tif"}};

    public static string ToFileExtenstion(ImageFormat imageFormat)
    {
        // ImageFormat.Equals compares the formats' Guids, and the checks stop at the first match.
        if (imageFormat.Equals(ImageFormat.Png))
        {
            return "png";
        }

        if (imageFormat.Equals(ImageFormat.Jpeg))
        {
            // The format path gives "jpeg", while the MIME table maps "image/jpeg" to "jpg".
            return "jpeg";
        }

        if (imageFormat.Equals(ImageFormat.Bmp))
        {
            return "bmp";
        }

        if (imageFormat.Equals(ImageFormat.Gif))
        {
            return "gif";
        }

        if (imageFormat.Equals(ImageFormat.Tiff))
        {
            return "tif";
        }

        // Any other format, such as Icon, throws and reports the format's Guid.
        throw new System.NotSupportedException($"Image Format {imageFormat.Guid} not supported");
    }

    /// <summary>
    /// Return file extension without period.
    /// </summary>
    public static string FromMineType(string mimeType)
    {
        // The dictionary uses the default case-sensitive comparer, so "image/PNG" returns null. A
        // null mimeType makes TryGetValue throw ArgumentNullException.
        if (!MimeTypeToExtension.TryGetValue(mimeType, out string extension))
        {
            return null; //not found
        }

        return extension;
    }
}

using System;

namespace cyviRix.ApplicationServer.Images
{
    /// <summary>
    /// File formats an attachment image is read as or converted to (TIF and Tif name the same format).
    /// </summary>
    public enum ImageFormats
    {
        Unknown,
        Undefined,
        AsInput,
        Bmp,
        Gif,
        Jpeg,
        Pdf,
        Png,
        Tif,
        TIF = Tif,
        TifG4,
    }

    /// <summary>
    /// Colour handling of a converted image.
    /// </summary>
    public enum ImageOutputTypes
    {
        AsInput,
        Color,
        GrayScale,
        BlackAndWhite,
        BitonalByThreshold,
        BitonalByMono,
    }

    /// <summary>
    /// Flip applied while converting an image.
    /// </summary>
    public enum ImageFlip
    {
        None,
        FlipVertical,
    }

    /// <summary>
    /// Clockwise rotation of an image or PDF page; the value is the angle in degrees.
    /// </summary>
    public enum RotationOption
    {
        Rotate90 = 90,
        Rotate180 = 180,
        Rotate270 = 270,
    }

    /// <summary>
    /// Format, colour handling, depth and resolution of an image.
    /// </summary>
    public interface IPrmImageProperties
    {
        ImageFormats ImageFormat { get; set; }
        ImageOutputTypes OutputType { get; set; }
        int BitsPerPixel { get; set; }
        int HorizontalResolution { get; set; }
        int VerticalResolution { get; set; }
    }

    /// <summary>
    /// What the image service reports about an attachment's image.
    /// </summary>
    public interface IImageInformation
    {
        int Height { get; }
        int Width { get; }
        int Length { get; }
        int PageCount { get; }
        string FileType { get; }
        IPrmImageProperties ImageProperties { get; }
        bool HasInk { get; }
        bool LinkedAttachment { get; }
        string Name { get; }
        Guid AttachmentUid { get; }
        Guid AttachmentGroupUid { get; }
    }

    /// <summary>
    /// The image service: reads, scales, converts and rotates an attachment's image and saves the result.
    /// </summary>
    public interface IPrmImageUtilities
    {
        bool GetImageInformationEx(Guid attachmentUid);
        byte[] GetFullImage(int page);
        byte[] GetScaledImage(int page, int width, int height);
        byte[] GetThumbnailImage(int page);
        void ConvertImageEx(int horizontalResolution, int verticalResolution, int bitsPerPixel, ImageOutputTypes outputType, ImageFormats imageFormat, int rotation, ImageFlip flip);
        void ConvertImage(Guid attachmentUid, IPrmImageProperties imageProperties);
        void RotateImage(Guid attachmentUid, RotationOption rotationOption);
        IImageInformation SaveChanges();
        IImageInformation GetImageInformation();
    }
}

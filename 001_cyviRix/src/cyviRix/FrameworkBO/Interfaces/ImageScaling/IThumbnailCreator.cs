using static cyviRix.FrameworkBO.Interfaces.ImageScaling.ThumbnailCreatorConstants;

namespace cyviRix.FrameworkBO.Interfaces.ImageScaling
{
    /// <summary>
    /// Interface corresponding to a thumbnail creator
    /// </summary>
    public interface IThumbnailCreator
    {
        /// <summary>
        /// Creates a thumbnail
        /// </summary>
        /// <param name="imageBytes">The byte representation of the image</param>
        /// <param name="format">The thumbnail image format</param>
        /// <param name="maxWidth">The maximum thumbnail image width</param>
        /// <param name="maxHeight">The maximum thumbnail image height</param>
        /// <returns>The byte representation of the thumbnail</returns>
        byte[] Create(byte[] imageBytes, ImageFormatType format, int maxWidth = ThumbnailPixels, int maxHeight = ThumbnailPixels);
    }
}

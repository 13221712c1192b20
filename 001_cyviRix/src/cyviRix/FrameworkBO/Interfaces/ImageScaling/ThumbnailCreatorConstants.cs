namespace cyviRix.FrameworkBO.Interfaces.ImageScaling
{
    /// <summary>
    /// Shared thumbnail settings. The default thumbnail fits inside a 96 by 96 pixel box.
    /// </summary>
    public static class ThumbnailCreatorConstants
    {
        /// <summary>
        /// Number of pixels to be used for the maximum thumbnail image width and height
        /// </summary>
        public const int ThumbnailPixels = 96;

        /// <summary>
        /// Output encodings a thumbnail may be written in.
        /// </summary>
        public enum ImageFormatType
        {
            Jpeg,
            Png
        }
    }
}

namespace cyviRix.FrameworkBO.Interfaces.ImageScaling
{
    /// <summary>
    /// Holds configuration keys per image option type plus fallback values. The default resolution
    /// "600x600" matches the 600 by 600 maximum width and height below.
    /// </summary>
    public static class ImageScalingConstants
    {
        /// <summary>
        /// Resolution configuration key for default image type
        /// </summary>
        public const string DefaultIntakeImageResolution = "ImageIntake.Default.ImageResolution";
        /// <summary>
        /// Jpeg Quality configuration key for default image type
        /// </summary>
        public const string DefaultIntakeImageJpegQuality = "ImageIntake.Default.JpegQuality";
        /// <summary>
        /// Dpi configuration key for default image type
        /// </summary>
        public const string DefaultIntakeNewImageDpi = "ImageIntake.Default.NewImageDpi";
        /// <summary>
        /// Resolution configuration key for InteliChart image type
        /// </summary>
        public const string InteliChartIntakeImageResolution = "ImageIntake.InteliChart.ImageResolution";
        /// <summary>
        /// Jpeg Quality configuration key for InteliChart image type
        /// </summary>
        public const string InteliChartIntakeImageJpegQuality = "ImageIntake.InteliChart.JpegQuality";
        /// <summary>
        /// Dpi configuration key for InteliChart image type
        /// </summary>
        public const string InteliChartIntakeNewImageDpi = "ImageIntake.InteliChart.NewImageDpi";
        /// <summary>
        /// Resolution default value
        /// </summary>
        public const string DefaultResolution = "600x600";
        /// <summary>
        /// Max Height default value
        /// </summary>
        public const int DefaultMaxHeight = 600;
        /// <summary>
        /// Max Width default value
        /// </summary>
        public const int DefaultMaxWidth = 600;
    }
}

namespace cyviRix.FrameworkBO.Interfaces.ImageScaling
{
    /// <summary>
    /// Interface corresponding to an image scaler
    /// </summary>
    public interface IImageScaler
    {
        /// <summary>
        /// Scales the image using the given options
        /// </summary>
        /// <param name="imageBytes">The byte representation of the image</param>
        /// <param name="scalingParams">The scaling options</param>
        /// <returns>The scaled byte representation of the image combined with the format string</returns>
        (byte[] imageBytes, string format) ScaleImage(byte[] imageBytes, ImageScalingOptions scalingParams);
    }
}

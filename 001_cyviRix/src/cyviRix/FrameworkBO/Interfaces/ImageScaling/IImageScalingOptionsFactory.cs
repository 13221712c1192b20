namespace cyviRix.FrameworkBO.Interfaces.ImageScaling
{
    /// <summary>
    /// Interface corresponding to an image scaling options factory
    /// </summary>
    public interface IImageScalingOptionsFactory
    {
        /// <summary>
        /// Creates image scaling options from the given object context using the default image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <returns>A new image scaling options object</returns>
        ImageScalingOptions Create(Neo.Core.ObjectContext objectContext);
        /// <summary>
        /// Creates image scaling options from the given object context and image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <param name="optionType">The image scaling option type</param>
        /// <returns>A new image scaling options object</returns>
        ImageScalingOptions Create(Neo.Core.ObjectContext objectContext, ImageScalingOptionTypes optionType);
        /// <summary>
        /// Gets the intake image resolution from the given object context using the default image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <returns>The intake image resolution as a resolution object</returns>
        (int maxWidth, int maxHeight) GetIntakeImageResolution(Neo.Core.ObjectContext objectContext);
        /// <summary>
        /// Gets the intake image resolution from the given object context and image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <param name="optionType">The image scaling option type</param>
        /// <returns>The intake image resolution as a resolution object</returns>
        (int maxWidth, int maxHeight) GetIntakeImageResolution(Neo.Core.ObjectContext objectContext, ImageScalingOptionTypes optionType);
        /// <summary>
        /// Gets the intake image jpeg quality from the given object context using the default image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <returns>The intake image jpeg quality</returns>
        long GetIntakeImageJpegQuality(Neo.Core.ObjectContext objectContext);
        /// <summary>
        /// Gets the intake image jpeg quality from the given object context and image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <param name="optionType">The image scaling option type</param>
        /// <returns>The intake image jpeg quality</returns>
        long GetIntakeImageJpegQuality(Neo.Core.ObjectContext objectContext, ImageScalingOptionTypes optionType);
        /// <summary>
        /// Gets the new image dpi from the given object context using the default image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <returns>The new image dpi</returns>
        long? GetNewImageDpi(Neo.Core.ObjectContext objectContext);
        /// <summary>
        /// Gets the new image dpi from the given object context and image option type
        /// </summary>
        /// <param name="objectContext">The object context</param>
        /// <param name="optionType">The image scaling option type</param>
        /// <returns>The new image dpi</returns>
        long? GetNewImageDpi(Neo.Core.ObjectContext objectContext, ImageScalingOptionTypes optionType);
    }
}

namespace cyviRix.FrameworkBO.Interfaces.ImageScaling
{
    /// <summary>
    /// Enum corresponding to Image scaling option types
    /// </summary>
    public enum ImageScalingOptionTypes
    {
        /// <summary>
        /// Default image type
        /// </summary>
        Default = 0,
        /// <summary>
        /// InteliChart image type
        /// </summary>
        InteliChart = 1,
    }
}

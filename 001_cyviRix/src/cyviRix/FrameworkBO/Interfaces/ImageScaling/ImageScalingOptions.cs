namespace cyviRix.FrameworkBO.Interfaces.ImageScaling
{
    /// <summary>
    /// How an intake image is to be scaled, as the options factory builds it for an image scaler.
    /// </summary>
    public class ImageScalingOptions
    {
    }
}

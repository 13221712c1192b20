/*
 * Lists three image scaling parameter kinds, numbered 0 to 2 by default.
 */
namespace cyviRix.FrameworkBO.ImageScaling
{
    public enum ImageScalingParameterType
    {
        Resolution,
        JpegQuality,
        Dpi
    }
}

/*
 * Carries the colour and alpha used to build a translucent watermark brush.
 */
namespace FrameworkBO.Util.TXTextControlServices.TXTextControlServicesDtos
{
    using System.Drawing;

    public class SolidBrushDto
    {
        public Color Color { get; set; }
        public int Alpha { get; set; }
    }
}

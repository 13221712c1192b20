/*
 * Carries the name, size, style and unit used to build a watermark font.
 */
namespace FrameworkBO.Util.TXTextControlServices.TXTextControlServicesDtos
{
    using System.Drawing;

    public class FontDto
    {
        public string Name { get; set; }
        public float Size { get; set; }
        public FontStyle Style { get; set; }
        public GraphicsUnit Unit { get; set; }
    }
}

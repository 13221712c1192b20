/*
 * Pairs a GDI+ color with a separate alpha value.
 */
using System.Drawing;

namespace FrameworkBO.FormattingTemplates.TXTextControlServices.TXTextControlServicesDtos
{
    public class SolidBrushDto
    {
        public Color Color { get; set; }
        public int Alpha { get; set; }
    }
}

/*
 * Describes a GDI+ font by name, size, style and measuring unit as settable properties.
 */
using System.Drawing;

namespace FrameworkBO.FormattingTemplates.TXTextControlServices.TXTextControlServicesDtos
{
    public class FontDto
    {
        public string Name { get; set; }
        public float Size { get; set; }
        public FontStyle Style { get; set; }
        public GraphicsUnit Unit { get; set; }
    }
}
